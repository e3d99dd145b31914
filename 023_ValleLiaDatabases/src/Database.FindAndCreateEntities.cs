/*
 * Looks up, enumerates and creates the Database's entities, builds shading entities for externally
 * referenced databases, and drives the backup-time link notification. The two-ID lookups route by
 * external ID: 0 means this database, uint.MaxValue means the frame external reference database,
 * and any other value means the external reference item whose database carries that ID. Creation
 * clones or instantiates an entity and registers it through AddNewEntity. BeginBackup creates the
 * backupEntities object that NotifyLinkedEntity requires, and both notify methods drain the
 * entitiesToRecallNotifyLinkage queue that SetRecallNotifyLinkage fills. The two shading update
 * methods bracket their work with the viewport's BeginExternal and EndExternal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using ValleLia.Databases.ParallelProcessing;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Databases
{
	/// <summary>
	///  データベースクラス
	/// </summary>
	public partial class Database
	{
		#region プライベートメソッド

		/// <summary>
		///  指定外部参照データベースの配筋要素を作成する(レイヤによる表示確認更新)
		/// </summary>
		/// <param name="shadingDocument"></param>
		/// <param name="viewport"></param>
		/// <param name="ersItem"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		protected void UpdateExternalShadingEntitiesByLayer(ShadingDocument shadingDocument, ShadingEntities shadingEntities, Viewport viewport, ExternalReferenceSetting.Item ersItem, bool progress)
		{
			// With no viewport given, a temporary one is built only when the setting names a
			// nonzero reference viewport that is used in CG. It gets the application shading scale
			// and an empty Layout. In every other case viewport stays null, and the entities are
			// processed without a viewport and without BeginExternal.
			if (viewport == null)
            {
				// 参照ビュー且つ、CG側で作成・編集ナシケースのダミー作成
				if ((ersItem.ReferenceViewportID != 0) && (ersItem.ReferenceViewportUsedInCG))
				{
					viewport = new Viewport();
					viewport.Scale = Application.ShadingSettings.Scale;
					viewport.Layout = new Layout();
				}
			}

			if (viewport != null)
			{
				// Looks up the referenced viewport in this.viewports by ReferenceViewportID. The
				// matching EndExternal sits in the finally block, so the viewport leaves external
				// mode even if the parallel pass throws.
				viewport.BeginExternal(this.viewports[ersItem.ReferenceViewportID], ersItem);
			}
			// These calls are paired with ParallelProcessing.End and PropertyInfos.EndParallel in
			// the finally block, which run in reverse order.
			Application.PropertyInfos.BeginParallel();
			Application.ParallelProcessing.Start();
			try
			{
				// 並列高速化
				var action = new Action<DbEntity>(new SetExternalShadingEntityOfShading(shadingDocument, shadingEntities, viewport, true, progress).SetShadingEntity);
				// Entities are processed concurrently. Each result is read back from the entity's
				// ParallelBuffer in the sequential loop below, so shadingEntities is only filled
				// from one thread.
				ParallelLoopResult resut = Parallel.ForEach(this.entities.Values, action);

				bool changed = false;
				// Collects every entity whose ParallelBuffer holds a ShadingEntity and then nulls
				// the buffer, so a later run of this loop won't pick up a stale result.
				foreach (var entity in this.entities.Values)
				{
					var shadingEntity = entity.ParallelBuffer as ShadingEntity;
					if (shadingEntity != null)
					{
						shadingEntities.Add(shadingEntity);
						entity.ParallelBuffer = null;
						changed = true;
					}
				}

				// 1つ以上の変更があrちゃ キャッシュ再作成
				if (changed)
				{
					// If at least one shading entity was produced, the cached buffer for this
					// database's external ID is dropped and the document is flagged to rebuild it.
					// Otherwise the existing buffer is kept, and only each item's opacity is
					// refreshed from its layer.
					var id = this.externalID;
					shadingDocument.ClearShadingEntitiesBuffer(id);
					shadingDocument.UpdateShadingEntityBuffer = true;
				}
				else
				{
					// レイヤの透過設定だけ見る
					var id = this.externalID;
					// A null result means no buffer exists for this external ID, and nothing is
					// updated.
					var bufs = shadingDocument.FindExternalShadingEntitiesBuffer(id);
					if (bufs != null)
					{
						foreach (var buf in bufs.List)
						{
							buf.Opacity = GetLayerOpacity(buf.LayerID);
						}
					}
				}
			}
			finally
			{
				if (viewport != null)
				{
					viewport.EndExternal();
				}
				Application.ParallelProcessing.End();
				Application.PropertyInfos.EndParallel();
			}

			// GC.KeepAlive keeps this Database reachable at least until this point; the same call
			// ends most methods below.
			GC.KeepAlive(this);
		}

		/// <summary>
		///  指定外部参照データベースの配筋要素を作成する
		/// </summary>
		/// <param name="shadingDocument"></param>
		/// <param name="viewport"></param>
		/// <param name="ersItem"></param>
		/// <param name="updateShadingEntityIds"></param>
		/// <param name="updatedDrillInfos"></param>
		/// <param name="shadingEntities"></param>
		protected void UpdateExternalShadingEntities(ShadingDocument shadingDocument, Viewport viewport, ExternalReferenceSetting.Item ersItem, UInt32Collection updateShadingEntityIds, bool updatedDrillInfos, ShadingEntities shadingEntities)
		{
			// 参照ビュー且つ、CG側で作成・編集ナシケースのダミー作成
			if (viewport == null)
			{
				// Same rule as in UpdateExternalShadingEntitiesByLayer: a temporary viewport is
				// built only for a nonzero reference viewport that is used in CG.
				if ((ersItem.ReferenceViewportID != 0) && (ersItem.ReferenceViewportUsedInCG))
				{
					viewport = new Viewport();
					viewport.Scale = Application.ShadingSettings.Scale;
					viewport.Layout = new Layout();
				}
			}

			if (viewport != null)
			{
				viewport.BeginExternal(this.viewports[ersItem.ReferenceViewportID], ersItem);
			}
			try
			{
				// An entity is rebuilt when its id is in updateShadingEntityIds, or when
				// updatedDrillInfos is true and the entity has PerforatedEntityInShading set. For
				// example, a null id list with updatedDrillInfos false skips every entity.
				foreach (DbEntity entity in this.entities.Values)
				{
					var targeted = false;
					if (updateShadingEntityIds != null)
					{
						var id = entity.id;
						targeted = updateShadingEntityIds.Contains(id);
					}
					if (targeted == false)
					{
						if (updatedDrillInfos == false)
						{
							continue;
						}
						else if (entity.PerforatedEntityInShading == false)
						{
							continue;
						}
					}

					var entityID = entity.id;
					// The old shading entity is removed before the new one is created. An entity
					// that no longer passes IsShading, or whose CreateShadingEntity returns null,
					// ends up with no shading entity at all.
					shadingEntities.Remove(entityID);

					// 配筋要素化可能判定
					if (entity.IsShading(viewport) == true)
					{
						// 配筋要素情報作成
						var shadingEntity = entity.CreateShadingEntity(shadingDocument, viewport);
						if (shadingEntity != null)
						{
							shadingEntities.Add(shadingEntity);
						}
					}
				}
			}
			finally
			{
				if (viewport != null)
				{
					viewport.EndExternal();
				}
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		///  ビットマップスケール取得
		/// </summary>
		/// <param name="drawEntities"></param>
		/// <param name="bitmapSize"></param>
		/// <param name="minSize"> 最小サイズ(1x1 なら 注視点安定化処理の入り口止め) </param>
		/// <returns></returns>
		private double GetBitmapScale(List<DrawEntity> drawEntities, Size bitmapSize, float minSize)
		{
			float scale;
			RectangleF range;

			range = new RectangleF();

			// Despite its name, first becomes true once any range has been found. The first box is
			// taken as-is, and later boxes are unioned into it. Entities whose GetDrawRange
			// returns false are skipped; if every one is skipped, range stays the empty rectangle
			// at the origin.
			var first = false;
			foreach (var drawEntity in drawEntities)
			{
				RectangleF box = default;
				if (drawEntity.GetDrawRange(0.0f, ref box) == true)
				{
					if (first == false)
					{
						range = box;
					}
					else
					{
						range = RectangleF.Union(range, box);
					}
					first = true;
				}
			}

			{
				// 対象要素の面積が閾値以下の場合に拡張
				// キャプチャ時間短縮
				if (range.Width < minSize)
				{
					// Grows the range about its centre. For example, X=10 and Width=2 with
					// minSize=6 give X = 10 - (6-2)*0.5 = 8 and Width = 6, and the centre stays at
					// 11.
					range.X = (float)(range.X - (minSize - range.Width) * 0.5);
					range.Width = minSize;
				}

				if (range.Height < minSize)
				{
					range.Y = (float)(range.Y - (minSize - range.Height) * 0.5);
					range.Height = minSize;
				}
			}

			// Fits the range into the bitmap less 5 pixels on each axis and keeps the smaller of
			// the two scales. For example, a 105x55 bitmap and a 50x10 range give 100/50=2 and
			// 50/10=5, so the scale is 2. An axis is used only when its range is positive and its
			// bitmap size is over 5.
			if (range.Width > 0.0 && bitmapSize.Width > 5)
			{
				var w = (float)(bitmapSize.Width - 5);
				scale = (float)(w / range.Width);
				if (range.Height > 0.0 && bitmapSize.Height > 5)
				{
					var h = (float)(bitmapSize.Height - 5);
					var scale2 = (float)(h / range.Height);
					if (scale2 < scale)
					{
						scale = scale2;
					}
				}
			}
			else if (range.Height > 0.0 && bitmapSize.Height > 5)
			{
				var h = (float)(bitmapSize.Height - 5);
				scale = (float)(h / range.Height);
			}
			else
			{
				// Reached when neither axis is usable, for example a zero-size range with minSize
				// 0, or a bitmap of 5 pixels or less on both axes.
				scale = 1;
			}

			GC.KeepAlive(this);
			return scale;
		}

		/// <summary>
		///  配筋ツリー再作成が必要か
		/// </summary>
		/// <param name="backupEntities"></param>
		/// <returns></returns>
		private bool IsNeedForEntityTreeRecreate(BackupDbEntities backupEntities)
		{
			// Returns true as soon as any entity in the add, backup or remove lists reports
			// IsNeedForEntityTreeRecreate. A null or empty backup returns false.
			if (backupEntities != null && backupEntities.Empty == false)
			{
				foreach (DbEntity entity in backupEntities.AddEntities)
				{
					if (entity.IsNeedForEntityTreeRecreate == true)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				foreach (DbEntity entity in backupEntities.BackupEntities)
				{
					if (entity.IsNeedForEntityTreeRecreate == true)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				foreach (DbEntity entity in backupEntities.RemoveEntities)
				{
					if (entity.IsNeedForEntityTreeRecreate == true)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		/// <summary>
		///  外部参照データベース側の板沿い垂直寸法を強制的に計算
		/// </summary>
		private void UpdateExternalPropertyForExternal()
		{
			// Only the external items whose setting has the file-kind flag IsRebroFile set are
			// passed to the document's update.
			foreach (ExternalReferenceDatabases.Item ec in this.externalReferenceDatabases)
			{
				// Rebroファイルのドキュメントのみ処理する
				if (ec.SettingItem.IsRebroFile == true)
				{
					this.document.UpdateExternalPropertyForExternal(ec.Database);
				}
			}

			GC.KeepAlive(this);
		}
		#endregion プライベートメソッド

		#region パブリックメソッド

		/// <summary>
		///  The entity enumerations of the indexers below under the name callers in other parts
		///  give them (Entities with a type argument).
		/// </summary>
		public DbEntitiesExEnumerator get_Entities(Type[] types, Type[] exclusionTypes) { return this[types, exclusionTypes]; }
		public DbEntitiesExEnumerator get_Entities(Type type, Type[] exclusionTypes) { return this[type, exclusionTypes]; }
		public DbEntitiesExEnumerator get_Entities(Type type) { return this[type]; }

		/// <summary>
		///  指定タイプ以外のエンティティを列挙
		///  ADbEntity.IsDerivedType( type )を参照するので注意
		/// </summary>
		/// <param name="types"></param>
		/// <param name="exclusionTypes"></param>
		/// <returns></returns>
		public DbEntitiesExEnumerator this[Type[] types, Type[] exclusionTypes]
		{
			get
			{
				var enu = this.entities.GetEnumerator(types, exclusionTypes);
				GC.KeepAlive(this);
				return enu;
			}
		}

		/// <summary>
		///  指定タイプ以外の要素を列挙する
		///  Typeに対するGetTypeを参照する
		/// </summary>
		/// <param name="type"></param>
		/// <param name="exclusionTypes"></param>
		/// <returns></returns>
		public DbEntitiesExEnumerator this[Type type, Type[] exclusionTypes]
		{
			get
			{
				var enu = this.entities.GetEnumerator(type, exclusionTypes);
				GC.KeepAlive(this);
				return enu;
			}
		}

		/// <summary>
		///  指定タイプの要素を列挙する
		///  Typeに対するGetTypeを参照する
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public DbEntitiesExEnumerator this[Type type]
		{
			get
			{
				var enu = this.entities.GetEnumerator(type);
				GC.KeepAlive(this);
				return enu;
			}
		}

		/// <summary>
		///  全要素 (by ID; Values, and [type] for the entities of one type)
		/// </summary>
		public DbEntitiesEx Entities
		{
			get
			{
				GC.KeepAlive(this);
				return this.entities;
			}
		}

		/// <summary>
		///  選択状態にする
		/// </summary>
		/// <param name="entities"></param>
		public void SetSelected(DbEntities entities)
		{
			// Marks every entity first and then requests a single selection redraw, not one per
			// entity.
			foreach (DbEntity entity in entities.Values)
			{
				entity.selected = true;
			}

			SetRedrawSelect();
		}

		/// <summary>
		///  選択状態にする
		/// </summary>
		/// <param name="entities"></param>
		public void SetSelected(DbEntity entity)
		{
			entity.selected = true;
			SetRedrawSelect();
		}

		/// <summary>
		///  選択状態を解除する
		/// </summary>
		/// <param name="entities"></param>
		public void ResetSelected(DbEntities entities)
		{
			foreach (DbEntity entity in entities.Values)
			{
				entity.selected = false;
			}

			SetRedrawSelect();
		}

		/// <summary>
		///  選択状態を解除する
		/// </summary>
		/// <param name="entities"></param>
		public void ResetSelected(DbEntity entity)
		{
			entity.selected = false;
			SetRedrawSelect();
		}

		/// <summary>
		///  Undo/Redo名称変更
		/// </summary>
		/// <param name="name"></param>
		public void ResetBackupName(String name)
		{
			// Does nothing when no backup is in progress.
			if (backupEntities != null)
			{
				backupEntities.Name = name;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///  バックアップ開始
		///  エラーチェック込み
		/// </summary>
		public void BeginBackup(String name)
		{
			// Refuses to start while a backup or dummy edit already exists, or while rubber
			// entities are left from a previous command. Each case throws.
			if (backupEntities != null)
			{
				throw new Exception("既にバックアップは作成されています。");
			}
			if (dummyEdit != null)
			{
				throw new Exception("既にダミーバックアップは作成されています。");
			}
			if (this.rubberEntities.Count > 0)
			{
				throw new Exception("前回コマンドでの要素ラバーが残っています。");
			}

			this.backupEntities = new BackupDbEntities();

			backupEntities.Name = name;
			// Stores the newEntityID value current at the start of the backup.
			backupEntities.NewEntityID = this.newEntityID;

			GC.KeepAlive(this);
		}

		/// <summary>
		///  ドキュメントに格納されている貫通部用スリーブとの配筋要素キャッシュデータを削除する
		///  但し、次回画面更新で追加されてしまうので絵変えが必要になる手前だけが有効
		/// </summary>
		public void ClearCacheSleevePurposeDatas()
		{
			if (document != null)
			{
				document.ClearCacheSleevePurposeDatas();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		///  防火区画貫通情報を削除する
		/// </summary>
		public void ClearFireCompartmentPenetrationInfo()
		{
			if (document != null)
			{
				document.ClearFireCompartmentPenetrationInfo();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		///  強制的に要素の関連付けを行う
		/// </summary>
		/// <param name="ids"></param>
		public void ForceNotifyLinkedEntity(UInt32Collection ids)
		{
			// The queue is cleared first, so only entities queued through SetRecallNotifyLinkage
			// during these NotifyLinked calls are recalled. Ids that are not found are skipped.
			entitiesToRecallNotifyLinkage.Clear();

			// バックアップに登録されている要素の処理
			foreach (uint id in ids)
			{
				var entity = entities.Find(id);
				if (entity == null)
				{
					continue;
				}
				entity.NotifyLinked();
			}

			// 再帰
			if (entitiesToRecallNotifyLinkage.Count > 0)
			{
				// Queued entities are recalled in a single pass here. Recalls queued during this
				// pass are not processed, because the list is cleared right after.
				foreach (DbEntity entity in entitiesToRecallNotifyLinkage)
				{
					entity.RecallNotifyLinkage();
				}
			}

			entitiesToRecallNotifyLinkage.Clear();

			// This second pass runs only after all linking and recalls are done. It calls
			// AfterNotifyLinkedEntity on each entity and clears its notifyLinked flag.
			foreach (var id in ids)
			{
				var entity = entities.Find(id);
				if (entity == null)
				{
					continue;
				}

				entity.AfterNotifyLinkedEntity();
				entity.notifyLinked = false;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///  要素の関連付けを行う
		/// </summary>
		public void NotifyLinkedEntity()
		{
			// Requires a prior BeginBackup, because every list walked below comes from
			// backupEntities.
			if (backupEntities == null)
			{
				throw new Exception("バックアップが作成されていません。");
			}

			var remains = true;
			var buffer1 = new List<DbEntity>();
			var buffer2 = new List<DbEntity>();
			var roomSpecificationUpdated = false;
			// The outer loop repeats while recalls were queued, or after the room specification
			// update reported a change. Each round clears the recall queue before notifying.
			while (remains)
			{
				remains = false;
				entitiesToRecallNotifyLinkage.Clear();
				// バックアップに登録されている要素の処理
				bool isRemained;
				// Each pass gathers the entities whose lowest flags bit is set: removed entities
				// go to buffer2; added entities and the backup copies of backed-up entries go to
				// buffer1. The pass ends the loop only when neither buffer received anything.
				do
				{
					isRemained = false;

					// 削除は先に処理
					foreach (DbEntity entity in backupEntities.RemoveEntities.Values)
					{
						if ((entity.flags & 0x1) != 0)
						{
							buffer2.Add(entity);
						}
					}
					foreach (DbEntity entity in backupEntities.AddEntities.Values)
					{
						// 要素追加時の関連付け
						if ((entity.flags & 0x1) != 0)
						{
							buffer1.Add(entity);
						}
					}
					foreach (DbEntity item in backupEntities.BackupEntities.Values)
					{
						// バックアップされた要素の関連付け
						DbEntity entity = item.backup;
						if ((entity.flags & 0x1) != 0)
						{
							buffer1.Add(entity);
						}
					}

					// 削除の通知
					if (buffer2.Count > 0)
					{
						// Deletion notices go out before link notices. isRemained makes the loop
						// run another pass even when no added or edited entity was collected.
						isRemained = true;
						foreach (var entity in buffer2)
						{
							entity.NotifyDeletedLinked();
						}
						buffer2.Clear();
					}

					// 追加や編集の通知
					if (buffer1.Count > 0)
					{
						foreach (var entity in buffer1)
						{
							entity.NotifyLinked();
						}
						buffer1.Clear();
					}
					else if (isRemained == false)
					{
						break;
					}
				} while (true);

				// 再帰
				if (entitiesToRecallNotifyLinkage.Count > 0)
				{
					// Any queued recall forces another outer round, and the continue skips the
					// room specification step for this round.
					remains = true;
					foreach (DbEntity entity in entitiesToRecallNotifyLinkage)
					{
						entity.RecallNotifyLinkage();
					}
					if (remains == true)
					{
						continue;
					}
				}

				// 防火区画処理
				if (!roomSpecificationUpdated)
				{
					if (document != null)
					{
						var backup = this.backupEntities;

						// The added, removed and backed-up ID sets are passed to
						// UpdateRoomSpecification as three separate arrays.
						var ids1 = backup.AddEntities.ToIDArray();          // ADDと、
						var ids2 = backup.RemoveEntities.ToIDArray();       // REMOVEと、
						var ids3 = backup.BackupEntities.ToIDArray();       // BACKUPは異なる

						var change = document.UpdateRoomSpecification(ids1, ids2, ids3);
						if (change == true)
						{
							remains = true;
							roomSpecificationUpdated = true;
						}
					}
				}
			}

			// 展開された要素一覧を作る
			DbEntities oplist = new DbEntities();
			// The backed-up entries are copied into oplist and then walked. For each entry, the
			// backup copy gets AfterNotifyLinkedEntity, and its notifyLinked flag is cleared only
			// when its lowest flags bit is set.
			foreach (DbEntity item in backupEntities.BackupEntities.Values)
			{
				oplist.Add(item);
			}

			// 展開フラグをリセットしている
			foreach (DbEntity item in oplist.Values)
			{
				DbEntity entity = item.backup;
				entity.AfterNotifyLinkedEntity();

				if ((entity.flags & 0x1) != 0)
				{
					entity.notifyLinked = false;
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///  要素関連付けリンク再通知
		/// </summary>
		/// <param name="entity"></param>
		public void SetRecallNotifyLinkage(DbEntity entity)
		{
			// Fills the queue that ForceNotifyLinkedEntity and NotifyLinkedEntity drain with
			// RecallNotifyLinkage.
			entitiesToRecallNotifyLinkage.Add(entity);

			GC.KeepAlive(this);
		}

		/// <summary>
		///  バックアップがあるかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsEntityChanged()
		{
			// True only when a backup exists and is not empty.
			bool flag = (backupEntities == null || backupEntities.Empty) ? false : true;

			GC.KeepAlive(this);
			return flag;
		}

		/// <summary>
		///  要素IDの配列
		/// </summary>
		public UInt32Collection GetEntityIDs()
		{
			UInt32Collection ids = new UInt32Collection();
			foreach (DbEntity entity in this.entities.Values)
			{
				ids.Add(entity.id);
			}

			GC.KeepAlive(this);
			return ids;
		}

		/// <summary>
		///  モジュールの挿入とモジュールへの追加
		/// </summary>
		/// <param name="database"></param>
		/// <param name="ids"></param>
		public static void IncludeModuleEntity(Database database, UInt32Collection ids)
		{
			// Works in two passes and changes ids in place. The first pass collects the distinct
			// ModuleIDs of the listed entities that are modules. The second appends every module
			// entity of the database that shares one of those ModuleIDs and is not yet listed. For
			// example, ids {5}, where entity 5 is in module 2 along with entities 7 and 9, becomes
			// {5, 7, 9}.
			var blockIDs = new UInt32Collection();

			foreach (var id in ids)
			{
				var entity = database.FindEntity(id);
				if (entity != null)
				{
					if (entity.IsModule)
					{
						if (blockIDs.Contains(entity.ModuleID) == false)
						{
							blockIDs.Add(entity.ModuleID);
						}
					}
				}
			}

			var entities = database.entities.Values;
			GC.KeepAlive(database);

			foreach (var entity in entities)
			{
				if (entity.IsModule)
				{
					var id = entity.id;
					if (ids.Contains(id) == false)
					{
						if (blockIDs.Contains(entity.ModuleID) == true)
						{
							ids.Add(entity.id);
						}
					}
				}
			}
		}

		/// <summary>
		///  指定要素IDをモジュールに含める
		/// </summary>
		/// <param name="externalID"></param>
		/// <param name="ids"></param>
		public void IncludeModuleEntity(uint externalID, UInt32Collection ids)
		{
			// Here 0 selects this database. Any other ID is looked up in
			// externalReferenceDatabases, and an unknown ID leaves ids unchanged.
			if (externalID == 0)
			{
				IncludeModuleEntity(this, ids);
			}
			else
			{
				ExternalReferenceDatabases.Item ec = this.externalReferenceDatabases.Find(externalID);
				if (ec != null)
				{
					IncludeModuleEntity(ec.Database, ids);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///  指定要素IDをモジュールに含める
		/// </summary>
		/// <param name="externalID"></param>
		/// <param name="ids"></param>
		public void IncludeModuleEntity(UInt32Collection ids)
		{
			IncludeModuleEntity(this, ids);
		}

		/// <summary>
		///  指定要素IDをモジュールに含める: for the ids of every database, keyed by external ID
		///  (0 for this database), as IncludeModuleEntity(externalID, ids) does for one.
		/// </summary>
		/// <param name="ids"></param>
		public void IncludeModuleEntity(UInt32CollectionDictionary ids)
		{
			foreach (KeyValuePair<uint, UInt32Collection> pair in ids)
			{
				IncludeModuleEntity(pair.Key, pair.Value);
			}
		}

		/// <summary>
		///  要素が含まれているかどうか
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool ContainsEntity(EntityKey key)
		{
			var ret = ContainsEntity(key.ExternalID, key.EntityID);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		///  要素が含まれているかどうか
		/// </summary>
		/// <param name="externalID"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool ContainsEntity(uint externalID, uint id)
		{
			// Here 0 checks this database's own entities without the backup lookup.
			if (externalID == 0)
			{
				var ret = this.entities.Contains(id);
				GC.KeepAlive(this);
				return ret;
			}
			else
			{
				// uint.MaxValue selects the frame external reference database. If there is none,
				// the call falls through to false.
				if (externalID == uint.MaxValue)
                {
					var extdb = this.frameExternalReferenceDatabase;
					if (extdb != null)
					{
						var ret = extdb.entities.Contains(id);
						GC.KeepAlive(this);
						return ret;
					}
				}
				else
                {
					// Scans the external items in order and uses the first database whose
					// externalID matches. Only that database's own entities are checked.
					foreach (ExternalReferenceDatabases.Item ec in this.externalReferenceDatabases)
					{
						var db = ec.Database;
						if (db.externalID == externalID)
						{
							var ret = db.ContainsEntity(id);
							GC.KeepAlive(this);
							return ret;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		///  要素が含まれているかどうか
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool ContainsEntity(uint id)
		{
			var ret = this.entities.Contains(id);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		///  要素検索( TypeのGetType()で検索する)
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public DbEntity FindEntity(System.Type type)
		{
			// Returns the first entity the collection enumerates for this type, or null when there
			// is none. Which entity comes first depends on the collection's enumeration order.
			var list = this.entities[type];

			foreach (var entity in list)
			{
				GC.KeepAlive(this);
				return entity;
			}

			return null;
		}

		/// <summary>
		///  要素検索
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public DbEntity FindEntity(EntityKey key)
		{
			var entity = FindEntity(key.ExternalID, key.EntityID);
			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		///  要素検索
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public DbEntity FindEntity(UInt32 id)
		{
			// In FindBackupEntityMode a backed-up copy takes precedence. The live collection is
			// used only when no backup copy exists for the id.
			if (this.FindBackupEntityMode)
			{
				var backuped = this.FindBackupEntity(id);
				if (backuped != null)
				{
					return backuped;
				}
			}

			var e = this.entities.Find(id);
			GC.KeepAlive(this);
			return e;
		}

		/// <summary>
		///  要素検索
		/// </summary>
		/// <param name="externalID"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public DbEntity FindEntity(uint externalID, uint id)
		{
			// Here 0 goes through FindEntity(id), so this database's backup mode applies. For an
			// external database, its own FindEntity(id) and mode apply. An unmatched ID returns
			// null.
			if (externalID == 0)
			{
				return FindEntity(id);
			}
			else
			{
				if (externalID == uint.MaxValue)
                {
					var extdb = this.frameExternalReferenceDatabase;
					if (extdb != null)
					{
						var ee = extdb.FindEntity(id);
						GC.KeepAlive(this);
						return ee;
					}
				}
				else
				{
					foreach (ExternalReferenceDatabases.Item ec in this.externalReferenceDatabases)
					{
						var db = ec.Database;
						if (db.externalID == externalID)
						{
							var dbe = db.FindEntity(id);
							GC.KeepAlive(this);
							return dbe;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		///  要素検索(GUIDで検索)
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public DbEntities FindEntities(String guid)
		{
			DbEntity entity;
			DbEntities list;

			string exchangeGUID = null;

			list = new DbEntities();

			// A null or empty guid returns an empty list without scanning.
			if (String.IsNullOrEmpty(guid) == true)
			{
				GC.KeepAlive(this);
				return list;
			}

			foreach (DbEntity e in this.entities.Values)
			{
				entity = e;

				// Only entities with EnableGUID are compared. An entity matches when its exchange
				// GUID is available and equals guid, or otherwise when its own guid does. So an
				// entity whose exchange GUID differs can still match on guid.
				if (entity.EnableGUID)
				{
					exchangeGUID = null;
					if (entity.TryGetExchangeGUID(ref exchangeGUID) && exchangeGUID == guid)
					{
						list.Add(entity);
					}
					else if (entity.guid == guid)
					{
						list.Add(entity);
					}
				}
			}

			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		///  要素検索
		/// </summary>
		/// <param name="find"></param>
		/// <returns></returns>
		public DbEntities FindEntities(FindEntities find)
		{
			DbEntities list;
			DbEntity entity;

			list = new DbEntities();
			foreach (DbEntity e in this.entities.Values)
			{
				entity = e;

				// Each entity is kept when the FindEntities object's IsEnable accepts it.
				if (find.IsEnable(entity))
				{
					list.Add(entity);
				}
			}

			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		///  要素検索
		/// </summary>
		/// <param name="callback"></param>
		/// <returns></returns>
		public DbEntities FindEntities(FindEntitiesCallback callback)
		{
			DbEntities list;
			DbEntity entity;

			list = new DbEntities();
			foreach (DbEntity e in this.entities.Values)
			{
				entity = e;

				if (callback(entity) == true)
				{
					list.Add(entity);
				}
			}

			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		///  指定要素タイプを要素列挙
		/// </summary>
		/// <param name="types"></param>
		/// <param name="exclusionTypes"></param>
		/// <returns></returns>
		public DbEntities FindEntities(Type[] types, Type[] exclusionTypes)
		{
			var list = this.entities.FindEntities(types, exclusionTypes);
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		///  指定要素タイプを要素列挙
		/// </summary>
		/// <param name="type"></param>
		/// <param name="exclusionTypes"></param>
		/// <returns></returns>
		public DbEntities FindEntities(Type type, Type[] exclusionTypes)
		{
			var list = this.entities.FindEntities(type, exclusionTypes);
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		///  指定要素タイプを要素列挙
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public DbEntities FindEntities(Type type)
		{
			var list = this.entities.FindEntities(type);
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		///  全要素を要素列挙
		/// </summary>
		/// <returns></returns>
		public DbEntities FindEntities()
		{
			// Unlike the Entities property, which returns the database's own collection, this
			// returns a new DbEntities sized to the current count and filled from it.
			var list = new DbEntities(this.entities.Count);
			list.Add(this.entities);

			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		///  ドキュメント設定要素取得
		/// </summary>
		/// <returns></returns>
		public DbEntity FindDocumentSettingsEntity()
		{
			if (this.document != null)
			{
				// Returns null when the database has no document.
				var e = this.document.FindDocumentSettingsEntity();

				GC.KeepAlive(this);
				return e;
			}

			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		///  形鋼ハンチ・メタルタッチ情報を所有している要素を列挙
		/// </summary>
		/// <returns></returns>
		public DbEntities GetPropertySelectedEntities()
		{
			if (this.document != null)
			{
				// Also returns null when there is no document.
				var e = this.document.GetPropertySelectedEntities();

				GC.KeepAlive(this);
				return e;
			}

			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		///  ダミー要素作成( 基本的には、IsEdit向け )
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public DbEntity CreateDummyEntity(DbEntity entity)
		{
			// 個別に生成
			DbEntity newEntity = entity.Clone();

			// ADbEntity分のみ初期化して値を返す
			newEntity.linkageItems = null;
			// The clone has its links cleared, gets this database as owner, id 0 and status
			// Create. AddNewEntity is not called, unlike in CreateEntity.
			newEntity.linkedEntities = null;
			newEntity.database = this;
			newEntity.id = 0;  // ダミー扱い
			newEntity.status = EntityStatus.Create;

			GC.KeepAlive(this);
			return newEntity;
		}

		public DbEntity CreateDummyEntity(string projectName, string className)
		{
			// A null result from CreateInstance is returned as-is, with no fields set.
			var entity = DbEntity.CreateInstance(projectName, className);
			if (entity != null)
			{
				// ADbEntity分のみ初期化して値を返す
				entity.database = this;
				entity.id = 0;  // ダミー扱い
				entity.status = EntityStatus.Create;
			}

			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		///  要素生成
		///  配筋ツリーから呼ばれるもので、BeginBackupされている要素限定
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="guidCopy"></param>
		/// <returns></returns>
		public DbEntity CreateEntity(DbEntity entity, bool guidCopy)
		{
			// 個別に生成
			DbEntity newEntity = entity.Clone();

			// Links are cleared on the clone. With guidCopy true, the source guid is passed to
			// AddNewEntity; otherwise null is passed and a new GUID is requested.
			newEntity.linkageItems = null;      // 関連項目
			newEntity.linkedEntities = null;    // 展開情報

			if (guidCopy == true)
			{
				// GUIDをコピーして保持
				AddNewEntity(newEntity, entity.guid, true);
			}
			else
			{
				// 新規GUIDを生成してセット
				AddNewEntity(newEntity, null, false);
			}

			return newEntity;
		}

		/// <summary>
		///  要素生成
		///  配筋ツリーから呼ばれるもので、BeginBackupされている要素限定
		///  StoreDbEntities での使用箇所あり
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="guidCopy"></param>
		/// <returns></returns>
		public DbEntity CreateEntity(DbEntity entity)
		{
			// Same as CreateEntity(entity, false), so the clone always gets a new GUID.
			return CreateEntity(entity, false);
		}

		/// <summary>
		///  要素生成
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public DbEntity CreateEntity(Type type)
		{
			// When CreateInstance returns null, nothing is registered and null is returned.
			DbEntity entity = DbEntity.CreateInstance(type);
			if (entity != null)
			{
				// 新規GUIDを生成してセット
				AddNewEntity(entity, null, false);
			}

			return entity;
		}

		/// <summary>
		///  要素生成
		/// </summary>
		/// <param name="projectName"></param>
		/// <param name="className"></param>
		/// <param name="guid"></param>
		/// <returns></returns>
		public DbEntity CreateEntity(string projectName, string className, string guid)
		{
			var entity = DbEntity.CreateInstance(projectName, className);
			if (entity != null)
			{
				// A null or empty guid is treated as a request for a new GUID.
				if (string.IsNullOrEmpty(guid) == false)
				{
					// 指定GUIDをセット
					AddNewEntity(entity, guid, true);
				}
				else
				{
					// 新規GUIDを生成してセット
					AddNewEntity(entity, null, false);
				}
			}

			return entity;
		}
		public DbEntity CreateEntity(string projectName, string className)
		{
			// Passes a null guid, so a new GUID is generated.
			return CreateEntity(projectName, className, null);
		}

		/// <summary>
		///  要素生成
		/// </summary>
		/// <param name="entities"></param>
		/// <param name="info"></param>
		/// <param name="guidCopy"></param>
		/// <returns></returns>
		public DbEntities CreateEntities(DbEntities entities, ReplacedInformation info, bool guidCopy)
		{
			DbEntity entity, newEntity;
			DbEntities createdEntities;
			uint replacedID, id;

			createdEntities = new DbEntities();

			foreach (DbEntity e in entities.Values)
			{
				entity = e;

				// MoveHiddenLines takes priority when both hidden-line options are set; with
				// neither set, a plain Clone is made.
				if (info.MoveHiddenLines == true)
				{
					newEntity = entity.Clone(DbEntity.CopyHiddenLinesMode.Move);
				}
				else if (info.CopyHiddenLines == true)
				{
					newEntity = entity.Clone(DbEntity.CopyHiddenLinesMode.Clone);
				}
				else
				{
					newEntity = entity.Clone();
				}

				if (guidCopy == true)
				{
					// GUIDをコピーして保持
					AddNewEntity(newEntity, entity.guid, true);
				}
				else
				{
					// 新規GUIDを生成してセット
					AddNewEntity(newEntity, null, false);
				}
				createdEntities.Add(newEntity);

				replacedID = newEntity.id;
				id = entity.id;
				// Maps each source id to its copy's id, and a repeated source id overwrites the
				// earlier entry. For example, copying entities 10 and 11 into new ids 40 and 41
				// gives {10→40, 11→41}. The map is complete before ReplacedEntityID runs over all
				// the copies.
				info.Dictionary[id] = replacedID;
			}

			// オリジナルへの参照を全部置き換え
			createdEntities.ReplacedEntityID(info);

			GC.KeepAlive(this);
			return createdEntities;
		}
		public DbEntities CreateEntities(DbEntities entities, ReplacedInformation info)
		{
			// Uses guidCopy false, so every copy gets a new GUID.
			return CreateEntities(entities, info, false);
		}
		#endregion パブリックメソッド
	}
}
