/*
 * Answers scene and entity-tree queries by looking entities up in the host database and its
 * external reference databases, with external ID 0 standing for the host. The scene methods turn
 * an (external ID, entity ID) pair into names and GUIDs, or turn a GUID back into ID pairs,
 * widening pipes and bends to their whole bend route. The two entity-tree methods gather target
 * entities, load the electric circuit type setting and, when sleeve keys are requested, sleeve
 * route data. They then compute per-entity settings either one by one or, from 100 targets up,
 * through EntityTreeParallel inside paired begin/end calls on property-info caching,
 * container-node buffering and parallel processing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Tools.MatchingExpressions;

namespace ValleLia {

	// -----------------------------------------------------------------
	public partial class Document : ValleLia.Databases.Document {

		// ----------
		// Interface
		// ----------
		// -----------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetSceneCommentTargetData(System.UInt32 externalID, System.UInt32 entityID, SceneCommentTargetData data) {
			// Reports false when the pair matches no entity, or when the match is a DbEntity that
			// is not an Entity; otherwise it copies the entity name, appellation and GUID into
			// data and reports true.
			bool flag = false;
			DbEntity entry = Database.FindEntity(externalID, entityID);
			if (entry == null) {
				// GC.KeepAlive keeps this Document reachable up to this point, as these overrides
				// carry MarshalAs attributes for an interop caller.
				System.GC.KeepAlive(this);
				return flag;
			}
			Entity entity = entry as Entity;
			if (entity == null)
				return flag;
			if (data == null)
				data = new SceneCommentTargetData();
			data.EntityName = entity.EntityName;
			data.Name = entity.Appellation;
			data.Guid = entity.GUID;

			System.GC.KeepAlive(this);
			return true;
		}

		// -----------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetSceneComponentsGUID(System.UInt32 externalID, System.UInt32 entityID, ref string guid) {
			DbEntity entity = Database.FindEntity(externalID, entityID);
			if (entity == null) {
				System.GC.KeepAlive(this);
				return false;
			}
			else {
				// Writes the entity's GUIDForProperty through the ref parameter; when no entity is
				// found, guid is left as it was passed in.
				guid = entity.GUIDForProperty;
				System.GC.KeepAlive(this);
				return true;
			}
		}

		// -----------------------------------------------------------------
		public override SceneCommentTargetEntityIDsDictionary GetEntityIDsFromGUID(string guid) {
			SceneCommentTargetEntityIDsDictionary dic = new SceneCommentTargetEntityIDsDictionary();


			// 検索対象を決める
			Dictionary<System.UInt32, DbEntities> entityDic = new Dictionary<System.UInt32, DbEntities>();
			// Key 0 holds the host database's matches, and each external reference is keyed by its
			// database ExternalID.
			entityDic.Add(0, Database.FindEntities(guid));
			if (Database.ExternalReferenceDatabases != null) {
				// 外部参照を集める
				foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases) {
					// An external whose ExternalID is 0, or repeats an earlier one, is therefore
					// never searched.
					System.UInt32 externalId = item.Database.ExternalID;

					// 既に存在する場合は読まない
					if (entityDic.ContainsKey(externalId))
						continue;

					// 読む
					entityDic.Add(externalId, item.Database.FindEntities(guid));
				}
			}

			// エンティティを探す
			foreach (System.UInt32 externalID in entityDic.Keys) {
				// 戻り値に登録
				foreach (DbEntity entity in entityDic[externalID]) {

					FacilityEntity facilityEntity = entity as FacilityEntity;
					if (facilityEntity != null) {
						// Pipes, bends and bend routes are reported as every ID their bend route
						// returns, and the duplicate check below applies only to these kinds.
						if (facilityEntity.IsPipeBendRoute() || facilityEntity.IsPipeBend() || facilityEntity.IsPipe()) {
							// 既に登録済みではないか
							if (dic.Contains(externalID, facilityEntity.ID))
								continue;

							// ベンドはルートを指定する
							List<UInt32> ids = facilityEntity.GetBendRouteIDs();
							// An empty route list falls through to registering the entity alone,
							// as does every entity that is not one of these facility kinds.
							if (ids.Count > 0) {
								dic.Add(externalID, ids);
								continue;
							}
						}
					}

					// 単独で登録
					dic.Add(externalID, entity.ID);
				}
			}

			System.GC.KeepAlive(this);
			return dic;
		}

		// -----------------------------------------------------------------
		public override EntityKey GetTrackerParamEntityID([MarshalAs(UnmanagedType.U1)] bool force) {
			// Unless force is set, the tracker entity is read only while the property command is
			// the active command; otherwise EntityKey.Empty is returned.
			PropertyCommand c = propertyCommand;
			if (c != activeCommand && force == false) {
				System.GC.KeepAlive(this);
				return EntityKey.Empty;
			}
			EntityKey result = c.GetTrackerParamEntityID();
			System.GC.KeepAlive(this);
			return result;
		}

		// -----------------------------------------------------------------
		public override void HideRubberOfPartsSearch([MarshalAs(UnmanagedType.U1)] bool hide) {
			// Each Hide method reads its rubber item field once into a local and does nothing when
			// no rubber item exists.
			RubberOfPartsSearch obj = partsSearchRubberItem;
			if (obj != null)
				obj.HideRubber = hide;
		}

		public override void HideRubberOfPickup([MarshalAs(UnmanagedType.U1)] bool hide) {
			RubberOfPickup obj = pickupRubberItem;
			if (obj != null)
				obj.HideRubber = hide;
		}

		public override void HideRubberOfMarker([MarshalAs(UnmanagedType.U1)] bool hide) {
			RubberOfMarker obj = markerRubberItem;
			if (obj != null)
				obj.HideRubber = hide;
		}

		// -----------------------------------------------------------------
		public override EntityTreePropertyValues GetEntityTreePropertyValues(
			EntityTreeSetting entityTreeSetting, [MarshalAs(UnmanagedType.U1)] bool progress) {

			EntityTreePropertyValues entityTreePropertyValues = new EntityTreePropertyValues();

			// A null setting yields an empty result with no progress shown.
			if (entityTreeSetting == null)
				return entityTreePropertyValues;

			string[] strParamKeys = entityTreeSetting.GetTreeParams();
			MatchingExpression[] filters = entityTreeSetting.GetTreeFilters();


			// The bar starts with a fixed 0 to 100 range because the target count is not known
			// until the target lists below are built; it is restarted once the count is known.
			if (progress)
				Application.ProgressBar.Start(false, "系統管理データの作成", 0, 100, 1, 1000);

			try {
				// ターゲット事前処理
				List<DbEntities> dbEntitiesList = new List<DbEntities>();
				UInt32Collection targetDbIDs = new UInt32Collection();

				// A positive ExternalID selects only the external reference whose SettingItem.ID
				// matches. If none matches, no targets are collected, and the result holds only
				// PropertyValueDic.
				if (entityTreeSetting.ExternalID > 0) {
					// 外部１つ
					foreach (ExternalReferenceDatabases.Item dbExternalRef in this.Database.ExternalReferenceDatabases) {
						if (dbExternalRef.SettingItem.ID != entityTreeSetting.ExternalID)
							continue;

						// ターゲット初期化
						dbEntitiesList.Add(GetEntityTreeTargetEntities(dbExternalRef.Database.Entities, entityTreeSetting));
						targetDbIDs.Add(dbExternalRef.SettingItem.ID);
						break;
					}
				}

				else {
					// 内部
					dbEntitiesList.Add(GetEntityTreeTargetEntities(this.database.Entities, entityTreeSetting));
					// 0 marks the host database in targetDbIDs.
					targetDbIDs.Add(0);

					if (entityTreeSetting.IsExternal) {
						// 外部全部
						foreach (ExternalReferenceDatabases.Item dbExternalRef in this.Database.ExternalReferenceDatabases) {
							// With IsExternal set, only external references that are Rebro or IFC
							// files are added beside the host.
							if (!dbExternalRef.SettingItem.IsRebroFile && !dbExternalRef.SettingItem.IsIfcFile)
								continue;

							// ターゲット初期化
							dbEntitiesList.Add(GetEntityTreeTargetEntities(dbExternalRef.Database.Entities, entityTreeSetting));
							targetDbIDs.Add(dbExternalRef.SettingItem.ID);
						}
					}
				}


				// 対象の数を取る
				int targetCount = 0;
				foreach (DbEntities dbEntities in dbEntitiesList) {
					targetCount += dbEntities.Count;
				}

				// プログレス
				if (progress)
					Application.ProgressBar.Start(false, "系統管理データの作成", 0, targetCount, 1, 1000);


				// 回路種別設定読み込み
				string key = "ExtendedDecoration";
				// The circuit type setting is built from the ExtendedDecoration value list and
				// then loaded from the document settings under the ElectricCircuitTypeSetting.
				// group prefix; one instance is shared by every entity computation.
				ElectricCircuitTypeSetting electricCircuitTypeSetting = new ElectricCircuitTypeSetting(Application.ValueLists[key]);
				string groupKey30 = "ElectricCircuitTypeSetting.";
				electricCircuitTypeSetting.Load(this.database.DocumentSettings, groupKey30);


				// (200)スリーブ処理のための事前処理
				SleeveCreatePurposeDataArg arg = null;
				// Sleeve route data is collected only when a requested parameter key needs it.
				// Otherwise arg stays null, which turns off the per-sleeve caching step in both
				// loops. Route items come from every container node in the host and in every
				// external database, whichever databases are targets.
				if (this.ContainsSleevePurposeKey(strParamKeys)) {
					arg = new SleeveCreatePurposeDataArg();

					// ダクトルート
					foreach (Container container in this.database.get_Entities(typeof(Container))) {
						foreach (ContainerNode containerNode in container.GetAllNodes()) {
							SleeveCreatePurposeDataArg.RouteItem routeItem = containerNode.CreateSleeveCreatePurposeData(this.database);
							if (routeItem != null)
								arg.AddRouteItem(routeItem);
						}
					}

					// 外部ファイル
					foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases) {
						foreach (Container container in item.Database.get_Entities(typeof(Container))) {
							foreach (ContainerNode containerNode in container.GetAllNodes()) {
								SleeveCreatePurposeDataArg.RouteItem routeItem = containerNode.CreateSleeveCreatePurposeData(item.Database);
								if (routeItem != null)
									arg.AddRouteItem(routeItem);
							}
						}
					}
				}


				// (300)系統管理並列処理
				if (targetCount >= 100 && !Application.get_Debug("並列処理しない")) {
					// This branch needs at least 100 targets in total and the debug switch off.
					// For example, a host with 60 entities plus one external with 50 gives 110 and
					// runs in parallel, while 99 runs the plain loop below.
					this.PreprocessingForEntityTreeParallel(targetDbIDs);

					// キャッシュ開始
					Application.PropertyInfos.BeginParallel();
					// The caching and buffering begun here are ended in the finally below even if
					// the parallel run throws; ParallelProcessing starts and ends inside that
					// span.
					this.database.BeginBufferingContainerNode();

					try {
						Application.ParallelProcessing.Start();
						try {
							// 並列処理開始
							EntityTreeParallel entityTreeParallel = new EntityTreeParallel(
								this,
								false,
								strParamKeys,
								filters,
								electricCircuitTypeSetting,
								arg,
								progress);

							// エンティティループ
							foreach (DbEntities dbEntities in dbEntitiesList) {
								// Each database's targets are written by EntityTreeParallel into
								// the one shared result object.
								entityTreeParallel.SetEntityTreeParameters(dbEntities, entityTreePropertyValues);
							}
						}
						finally {
							Application.ParallelProcessing.End();
						}

						// PropertyValueDic is computed after parallel processing ends, but while
						// caching and container-node buffering are still on.
						entityTreePropertyValues.PropertyValueDic = this.GetPropertyValueDic(
							strParamKeys,
							entityTreeSetting.IsExternal,
							entityTreeSetting.ExternalID,
							electricCircuitTypeSetting);
					}
					finally {
						// フラグ戻す
						Application.PropertyInfos.EndParallel();
						this.database.EndBufferingContainerNode();
					}
				}


				else {
					// 通常ループ
					foreach (DbEntities dbEntities in dbEntitiesList) {
						// Each entity is keyed by its own ExternalID and ID and advances progress
						// by one step.
						foreach (DbEntity dbEntity in dbEntities.Values) {

							if (arg != null) {
								// シーニング対策（キャッシュデータには無データであることを記憶しない）
								ISleeve sleeve = dbEntity as ISleeve;
								if (sleeve != null)
									sleeve.CreateCachePurposeData(arg);
							}

							// 取得
							SettingsProvider entityTreeParameters = this.GetEntityTreeParameters(
								false, dbEntity, strParamKeys, filters, electricCircuitTypeSetting);

							EntityKey entityKey = new EntityKey(dbEntity.ExternalID, dbEntity.ID);
							entityTreePropertyValues.Add(entityKey, entityTreeParameters);

							if (progress)
								Application.ProgressBar.PerformStep();

						}
					}

					// The plain loop builds the same PropertyValueDic, so both branches return the
					// same shape of result.
					entityTreePropertyValues.PropertyValueDic = this.GetPropertyValueDic(
						strParamKeys,
						entityTreeSetting.IsExternal,
						entityTreeSetting.ExternalID,
						electricCircuitTypeSetting);

				}

			}
			finally {
				// プログレス停止
				if (progress)
					Application.ProgressBar.End();
			}

			System.GC.KeepAlive(this);
			return entityTreePropertyValues;
		}

		// -----------------------------------------------------------------
		public override Dictionary<EntityKey, SettingsProvider> GetEntityTreeParametersDictionary(
			EntityKeys keys,
			string[] strParamKeys,
			MatchingExpression[] filters,
			[MarshalAs(UnmanagedType.U1)] bool progress) {

			// The result is keyed by the caller's keys. Keys whose entity cannot be found are left
			// out, so the result can be smaller than keys.
			Dictionary<EntityKey, SettingsProvider> dic = new Dictionary<EntityKey, SettingsProvider>();

			if (progress) {
				string message = "系統管理データの作成";
				// The range is keys.Count, including keys that later turn out to be missing.
				Application.ProgressBar.Start(false, message, 0, keys.Count, 1, 1000);
			}

			try {
				// 回路種別設定読み込み
				string key = "ExtendedDecoration";
				// The circuit setting and sleeve data are prepared exactly as in
				// GetEntityTreePropertyValues.
				ElectricCircuitTypeSetting electricCircuitTypeSetting = new ElectricCircuitTypeSetting(Application.ValueLists[key]);
				string groupKey30 = "ElectricCircuitTypeSetting.";
				electricCircuitTypeSetting.Load(this.database.DocumentSettings, groupKey30);


				// (200)スリーブ処理のための事前処理
				SleeveCreatePurposeDataArg arg = null;
				if (ContainsSleevePurposeKey(strParamKeys)) {
					arg = new SleeveCreatePurposeDataArg();

					// ダクトルート
					foreach (Container container in this.database.get_Entities(typeof(Container))) {
						foreach (ContainerNode containerNode in container.GetAllNodes()) {
							SleeveCreatePurposeDataArg.RouteItem routeItem = containerNode.CreateSleeveCreatePurposeData(this.database);
							if (routeItem != null)
								arg.AddRouteItem(routeItem);
						}
					}

					// 外部ファイル
					foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases) {
						foreach (Container container in item.Database.get_Entities(typeof(Container))) {
							foreach (ContainerNode containerNode in container.GetAllNodes()) {
								SleeveCreatePurposeDataArg.RouteItem routeItem = containerNode.CreateSleeveCreatePurposeData(item.Database);
								if (routeItem != null)
									arg.AddRouteItem(routeItem);
							}
						}
					}
				}


				// (300)データのジェネレート
				// ターゲット収集
				if (keys.Count < 100 || Application.get_Debug("並列処理しない")) {
					// 並列処理しない
					foreach (EntityKey entityKey in keys) {
						// Missing entities are skipped without a progress step.
						DbEntity dbEntity = this.Database.FindEntity(entityKey.ExternalID, entityKey.EntityID);
						if (dbEntity == null)
							continue;

						if (arg != null) {
							// シーニング対策（キャッシュデータには無データであることを記憶しない）
							ISleeve sleeve = dbEntity as ISleeve;
							if (sleeve != null)
								sleeve.CreateCachePurposeData(arg);
						}

						// パラメータを設定する
						SettingsProvider settings = this.GetEntityTreeParameters(false, dbEntity,
							strParamKeys, filters, electricCircuitTypeSetting);

						// Dictionary.Add throws ArgumentException if keys holds the same key
						// twice.
						dic.Add(entityKey, settings);

						if (progress)
							Application.ProgressBar.PerformStep();
					}
				}

				else {
					// データベースごとのエンティティを集める
					Dictionary<System.UInt32, DbEntities> alldic = new Dictionary<uint, DbEntities>();
					// The threshold above counts all keys, found or not: 120 keys with 30 missing
					// still take this path with 90 entities.
					foreach (EntityKey entityKey in keys) {
						DbEntity dbEntity = this.database.FindEntity(entityKey.ExternalID, entityKey.EntityID);
						if (dbEntity == null)
							continue;

						DbEntities dbEntities = null;
						// Entities are grouped into one DbEntities per external ID, with each
						// group created on first sight, so PreprocessingForEntityTreeParallel
						// receives only IDs that hold targets.
						if (!alldic.TryGetValue(entityKey.ExternalID, out dbEntities)) {
							dbEntities = new DbEntities();
							alldic.Add(entityKey.ExternalID, dbEntities);
						}
						dbEntities.Add(dbEntity);
					}


					// ターゲット事前処理
					UInt32Collection targetDbIDs = new UInt32Collection();
					foreach (UInt32 id in alldic.Keys) {
						targetDbIDs.Add(id);
					}
					PreprocessingForEntityTreeParallel(targetDbIDs);


					// キャッシュ開始
					Application.PropertyInfos.BeginParallel();
					// Here these begin calls and the ParallelProcessing start sit before the try,
					// and the one finally ends all three.
					this.database.BeginBufferingContainerNode();

					// 並列処理
					Application.ParallelProcessing.Start();
					try {
						EntityTreeParallel entityTreeParallel = new EntityTreeParallel(
							this,
							false,
							strParamKeys,
							filters,
							electricCircuitTypeSetting,
							arg,
							progress);

						// DB
						foreach (DbEntities dbEntities in alldic.Values) {
							// Results for every group go into the same dic; this method produces
							// no PropertyValueDic.
							entityTreeParallel.SetEntityTreeParameters(dbEntities, dic);
						}
					}
					finally {
						Application.ParallelProcessing.End();

						// フラグ戻す
						Application.PropertyInfos.EndParallel();
						this.database.EndBufferingContainerNode();
					}
				}

			}
			finally {
				// プログレス停止
				if (progress)
					Application.ProgressBar.End();
			}

			System.GC.KeepAlive(this);
			return dic;
		}

	} // End of Document
}
