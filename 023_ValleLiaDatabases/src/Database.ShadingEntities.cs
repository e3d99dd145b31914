/*
 * Keeps the shaded (CG) copy of the database's entities in step with the entities, both for the
 * main shading document and for each viewport-bar shading document in shadingInfosOfViewportBar. A
 * full rebuild clears a document and asks every entity, and then every external reference
 * database, for its shading entity and base-line item. That rebuild runs sequentially or through
 * Parallel.ForEach, whose workers leave results in each entity's ParallelBuffer for a
 * single-threaded merge. Single-entity and id-set updates change one document in place and clear
 * its cached buffer. The SetUpdate* methods only raise a document's dirty flags and ask for a
 * redraw, leaving the rebuild to a later call.
 */
using System;
using System.Collections.Generic;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Primitives;

namespace ValleLia.Databases
{
	// データベース
	public partial class Database
	{
		/// <summary>
		/// Returns true only when the surface is a viewport that is a viewport bar and its bar
		/// number has a non-null ShadingInfo slot. Any other surface type, or a normal viewport,
		/// gives false without touching the array.
		/// </summary>
		public bool IsShadingModeOfViewportBar(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			if (drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.Viewport)
			{
				GC.KeepAlive(this);
				return false;
			}
			ValleLia.Drawing.Viewport viewport = (ValleLia.Drawing.Viewport)drawingSurface;
			if (!viewport.IsViewportBar)
			{
				GC.KeepAlive(this);
				return false;
			}
			// A database with a non-zero externalID reads the bar table of parentDatabase instead
			// of its own.
			if (externalID != 0)
			{
				bool result = parentDatabase.shadingInfosOfViewportBar[viewport.ViewportBarNo] != null;
				GC.KeepAlive(this);
				return result;
			}
			{
				bool result = shadingInfosOfViewportBar[viewport.ViewportBarNo] != null;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Re-creates one entity's shading entity in sd, or drops it when the entity no longer
		/// shades in sd's viewport. The base-line item is reconciled the same way. A null sd does
		/// nothing.
		/// </summary>
		public void UpdateShadingEntity(ShadingDocument sd, DbEntity entity)
		{
			ShadingEntity se;
			ArchiBaseLineItem archiBaseLineItem;
			ValleLia.Drawing.Viewport viewport;

			if (sd != null)
			{
				viewport = viewports[sd.ViewportID];

				se = null;
				if (entity.IsShading(viewport))
				{
					se = entity.CreateShadingEntity(sd, viewport);
				}

				if (se != null)
				{
					sd.Entities.Add(se);
					if (sd.IsViewportBar)
						sd.UpdateRange(se);
					// Any change to sd.Entities is followed by clearing the cached buffer, so the
					// next draw rebuilds it from the entities.
					sd.ClearShadingEntitiesBuffer(false);
				}
				else
				{
					// Removal and the buffer clear happen only if an entry with this id exists, so
					// entities that never shaded cost nothing.
					if (sd.Entities.Contains(entity.id))
					{
						sd.Entities.Remove(entity.id);
						sd.ClearShadingEntitiesBuffer(false);
					}
				}

				// The base-line item is handled apart from the shading test above, so an entity
				// can have one without a shading entity.
				archiBaseLineItem = entity.CreateShadingArchiBaseLineItem(sd);
				if (archiBaseLineItem != null)
				{
					sd.AddArchiBaseLineItem(entity.id, archiBaseLineItem);
				}
				else
				{
					sd.RemoveArchiBaseLineItem(entity.id);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies the single-entity update to the main document and to every non-null viewport-bar
		/// document.
		/// </summary>
		public void UpdateShadingEntity(DbEntity entity)
		{
			ShadingDocument sd;
			ShadingInfo shadingInfo;

			sd = shadingDocument;
			if (sd != null)
				UpdateShadingEntity(sd, entity);

			for (int i = 0; i < shadingInfosOfViewportBar.Length; i++)
			{
				shadingInfo = shadingInfosOfViewportBar[i];
				if (shadingInfo != null)
					UpdateShadingEntity(shadingInfo.ShadingDocument, entity);
			}
		}


		/// <summary>
		/// Batch update: an entity is refreshed when its id is in updateShadingEntityIds, or when
		/// drill infos changed and it is marked PerforatedEntityInShading. A null id set leaves
		/// only the perforation route.
		/// </summary>
		public void UpdateShadingEntity(ValleLia.Tools.UInt32Collection updateShadingEntityIds, bool updatedDrillInfos)
		{
			ShadingDocument sd;
			ShadingEntities externalShadingEntities;
			// True only when a main document exists, its settings ask for perforate sleeves, and
			// drill infos changed.
			var updatePerforateSleeve = shadingDocument != null && ((ShadingCreateSettings)shadingDocument.Settings).CreatePerforateSleeve && updatedDrillInfos;

			var hasUpdateShadingEntityIds = updateShadingEntityIds != null;

			// 図形データのＣＧデータの作成
			sd = shadingDocument;
			if (sd != null)
			{
				foreach (var entity in entities.Values)
				{
					// && binds tighter than ||, so this reads (id listed) or (perforation update
					// and entity perforated).
					if (hasUpdateShadingEntityIds && updateShadingEntityIds.Contains(entity.id)
						|| updatePerforateSleeve && entity.PerforatedEntityInShading)
					{
						UpdateShadingEntity(shadingDocument, entity);
					}
				}

				if (updatePerforateSleeve)
				{
					var viewport = viewports[shadingDocument.ViewportID];

					// 外部データベースの図形データのＣＧデータの作成
					foreach (var item in externalReferenceDatabases)
					{
						// Only external databases whose entities already sit in this document are
						// refreshed; the rest are left for a full rebuild.
						externalShadingEntities = shadingDocument.FindExternalShadingEntities(item.SettingItem.ID);
						if (externalShadingEntities != null)
						{
							item.Database.UpdateExternalShadingEntities(shadingDocument, viewport, item.SettingItem, null, updatePerforateSleeve, externalShadingEntities);
							shadingDocument.ClearShadingEntitiesBuffer(item.SettingItem.ID);
						}
					}
				}
			}

			// ビューポートバーの図形データのＣＧデータの作成
			for (int i = 0; i < shadingInfosOfViewportBar.Length; ++i)
			{
				var shadingInfo = shadingInfosOfViewportBar[i];
				if (shadingInfo != null)
				{
					// 図形データのＣＧデータの作成
					sd = shadingInfo.ShadingDocument;

					foreach (var entity in entities.Values)
					{
						// Bar documents test updatedDrillInfos directly, without the
						// CreatePerforateSleeve setting that the main document requires.
						if (hasUpdateShadingEntityIds && updateShadingEntityIds.Contains(entity.id)
							|| updatedDrillInfos && entity.PerforatedEntityInShading)
						{
							UpdateShadingEntity(sd, entity);
						}
					}

					if (updatedDrillInfos)
					{
						var viewport = viewports[sd.ViewportID];

						// 外部データベースの図形データのＣＧデータの作成
						foreach (var item in externalReferenceDatabases)
						{
							externalShadingEntities = sd.FindExternalShadingEntities(item.SettingItem.ID);
							if (externalShadingEntities != null)
							{
								item.Database.UpdateExternalShadingEntities(sd, viewport, item.SettingItem, null, updatedDrillInfos, externalShadingEntities);
								sd.ClearShadingEntitiesBuffer(item.SettingItem.ID);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Full rebuild of one document. The parallel version runs unless the named debug switch is
		/// on, in which case the sequential code below runs.
		/// </summary>
		public void UpdateShadingEntity(ValleLia.Shading.ShadingDocument sd)
		{
			if (!Application.get_Debug("並列処理しない"))
			{
				UpdateShadingEntityForParallel(sd);
				return;
			}

			DbEntity entity;
			ShadingEntity se;
			ValleLia.Drawing.Viewport viewport;
			ArchiBaseLineItem archiBaseLineItem;
			ShadingEntities externalShadingEntities;

			if (sd != null)
			{
				// Used as a flag: 1 means a timing run was started and must be ended at the
				// bottom.
				int i = 0;

				if (Application.Debug && Application.get_Debug("描画データ作成時間"))
				{
					i = 1;
					Application.Timekeeper.Start();
				}

				// The progress bar is started and ended here only when it is not already enabled,
				// so an outer progress run is left alone.
				Boolean dialogMode = Application.ProgressBar.Enabled == false;
				string dialogText;

				sd.ClearShadingEntities();

				viewport = viewports[sd.ViewportID];

				if (dialogMode)
				{
					dialogText = "ＣＧデータの作成";
					// One step per entity, so the maximum is entities.Count.
					Application.ProgressBar.Start(false, dialogText, 0, entities.Count, 1, 100);
				}

				// 図形データのＣＧデータの作成
				foreach (var item in entities.Values)
				{
					entity = item;

					if (dialogMode)
						Application.ProgressBar.PerformStep();

					// 図形データによるＣＧデータの作成
					if (entity.IsShading(viewport))
					{
						se = null;
						// Normal entities shade from themselves, and edited entities with a backup
						// shade from the backup. Every other status yields no shading entity.
						if (entity.status == EntityStatus.Normal)
						{ // 通常時
							se = entity.CreateShadingEntity(sd, viewport);
						}
						else if (entity.status == EntityStatus.Edit && entity.backup != null)
						{ // 移動・複写・尺度変更時
							try
							{
								// Set only around the backup call and reset in finally, so an
								// exception cannot leave the mode on.
								FindBackupEntityMode = true;

								se = entity.backup.CreateShadingEntity(sd, viewport);
							}
							finally
							{
								FindBackupEntityMode = false;
							}
							if (se != null)
							{
								// The shading entity was built from the backup, so it is pointed
								// back at the live entity.
								se.Entity = entity;
							}
						}

						if (se != null)
						{
							sd.Entities.Add(se);
						}
					}

					// 1次製品線図形データのＣＧデータの作成
					archiBaseLineItem = entity.CreateShadingArchiBaseLineItem(sd);
					if (archiBaseLineItem != null)
					{
						sd.AddArchiBaseLineItem(entity.id, archiBaseLineItem);
					}
					else
					{
						sd.RemoveArchiBaseLineItem(entity.id);
					}
				}

				// 外部データベースの図形データのＣＧデータの作成
				foreach (var item in externalReferenceDatabases)
				{
					// 外部データベースの図形データのＣＧデータの作成
					externalShadingEntities = item.Database.CreateExternalShadingEntities(sd, viewport, item.SettingItem);
					sd.AddExternalShadingEntities(item.SettingItem, externalShadingEntities);
				}

				// Debug view: opacity is capped at 25 for entities with FixColor 0. For example 80
				// becomes 25, while 10 stays 10.
				if (Application.get_Debug("ValleLia.Drawing.PartsSearchPanel.DebugCG"))
				{
					foreach (var e in sd.Entities.Values)
					{
						entity = FindEntity(e.ID);
						if (entity.FixColor == 0 && e.Opacity > 25)
							e.Opacity = 25;
					}
				}

				// After a rebuild both dirty flags are cleared and the buffer flag is raised, so
				// the buffer is rebuilt from the fresh entities.
				sd.UpdateShadingEntity = false;
				sd.UpdateShadingEntityByLayer = false;
				sd.UpdateShadingEntityBuffer = true;
				if (sd.IsViewportBar)
				{
					sd.UpdateRange();
				}

				if (dialogMode)
					Application.ProgressBar.End();

				if (i >= 1)
					Application.Timekeeper.End("ＣＧ\t");
			}
			GC.KeepAlive(this);
		}


		public void UpdateShadingEntity()
		{
			ShadingDocument sd;

			sd = shadingDocument;
			if (sd != null)
				UpdateShadingEntity(sd);
		}


		/// <summary>
		/// Parallel full rebuild. The entity loop runs on worker threads, and everything that
		/// writes into sd runs afterwards on the calling thread.
		/// </summary>
		public void UpdateShadingEntityForParallel(ValleLia.Shading.ShadingDocument sd)
		{
			if (sd != null)
			{
				int timingTest = 0;

				if (Application.Debug && Application.get_Debug("描画データ作成時間"))
				{
					timingTest = 1;
					Application.Timekeeper.Start();
				}

				var dialogMode = Application.ProgressBar.Enabled == false;
				var dialogText = "ＣＧデータの作成";

				if (dialogMode)
				{
					// Progress counts only ids whose low byte is 1, here and in external
					// databases, with EntityPartitionSize as the step. For example, ids 0x101,
					// 0x201 and 0x102 give a count of 2.
					var count = 0;
					foreach (var item in entities.Values)
						if ((item.id & 0xff) == 1)
							count++;
					foreach (var item in externalReferenceDatabases)
						foreach (var item2 in item.Database.entities.Values)
							if ((item2.id & 0xff) == 1)
								count++;
					Application.ProgressBar.Start(false, dialogText, 0, count, 1, EntityPartitionSize);
				}

				var viewport = viewports[sd.ViewportID];

				sd.ClearShadingEntities();

				// Paired with EndBufferingContainerNode after the catch, so the pair is reached
				// whether or not creation fails.
				BeginBufferingContainerNode();

				// 図形データのＣＧデータの作成
				var setShadingEntity = new Action<DbEntity>(new ValleLia.Databases.ParallelProcessing.SetShadingEntityOfShading(sd, viewport, dialogMode).SetShadingEntity);

				try
				{
					try
					{
						// Unlike the sequential path, the backup mode stays on for the whole
						// parallel run. Together with the Begin/End pairs, it is undone in finally
						// even when a worker throws.
						FindBackupEntityMode = true;

						Application.PropertyInfos.BeginParallel();
						Application.ParallelProcessing.Start();
						var result = System.Threading.Tasks.Parallel.ForEach(entities.Values, setShadingEntity);
					}
					finally
					{
						FindBackupEntityMode = false;

						Application.ParallelProcessing.End();
						Application.PropertyInfos.EndParallel();
					}

					// ＣＧの作成は終了

					foreach (var entity in entities.Values)
					{
						// Buffered results are merged one by one and each slot is cleared.
						// Base-line items are also created here, on this thread.
						if (entity.ParallelBuffer is ShadingEntity pbShadingEntity)
						{
							sd.Entities.Add(pbShadingEntity);
							entity.ParallelBuffer = null;
						}
						var archiBaseLineItem = entity.CreateShadingArchiBaseLineItem(sd);
						if (archiBaseLineItem != null)
						{
							sd.AddArchiBaseLineItem(entity.id, archiBaseLineItem);
						}
						else
						{
							sd.RemoveArchiBaseLineItem(entity.id);
						}
					}

					// 外部データベースの図形データのＣＧデータの作成
					foreach (var item in externalReferenceDatabases)
					{
						// 外部データベースの図形データのＣＧデータの作成
						var cgbuffer1 = item.Database.CreateExternalShadingEntitiesForParallel(sd, viewport, item.SettingItem, dialogMode);
						sd.AddExternalShadingEntities(item.SettingItem, cgbuffer1);
					}
				}
				catch (System.Exception exception)
				{
					// On failure, buffered results left in this and every external database are
					// disposed where disposable and cleared, so the next run starts with empty
					// slots. Entities already merged into sd stay there.
					foreach (var entity in entities.Values)
					{
						var se = entity.ParallelBuffer as ShadingEntity;
						if (se != null)
						{
							if (se is IDisposable disposable)
							{
								disposable.Dispose();
							}
							entity.ParallelBuffer = null;
						}
					}
					foreach (var item in externalReferenceDatabases)
						foreach (var entity in item.Database.entities.Values)
						{
							var se = entity.ParallelBuffer as ShadingEntity;
							if (se != null)
							{
								if (se is IDisposable disposable)
								{
									disposable.Dispose();
								}
								entity.ParallelBuffer = null;
							}
						}

					GC.Collect();

					if (Application.Debug)
					{
						string br = "\n";
						Application.MessageBox.ShowError("ＣＧデータの作成中にエラーが発生しました。" + br + exception.Message);

						// Parallel.ForEach reports worker failures as an AggregateException, so
						// each inner message and stack trace is printed.
						if (exception is AggregateException aggregateException)
						{
							foreach (var innerException in aggregateException.InnerExceptions)
							{
								Application.Message.Normal(innerException.Message);
								Application.Message.Normal(innerException.StackTrace);
							}
						}
						else
						{
							Application.Message.Normal(exception.Message);
							Application.Message.Normal(exception.StackTrace);
						}
					}

					if (exception is OutOfMemoryException)
					{
						Application.Message.Error("メモリ不足のためＣＧの表示ができません。");
					}
					else
					{
						string closing = ")";
						string opening = "(";
						Application.Message.Error("システムエラーのためＣＧ表示ができません。" + opening + exception.Message + closing);
					}
				}

				if (Application.get_Debug("ValleLia.Drawing.PartsSearchPanel.DebugCG"))
				{
					foreach (var e in sd.Entities.Values)
					{
						var entity = FindEntity(e.ID);
						if (entity.FixColor == 0 && e.Opacity > 25)
							e.Opacity = 25;
					}
				}

				// These flags are reset even after a caught failure, so the document is not
				// rebuilt again until a flag is set anew.
				sd.UpdateShadingEntity = false;
				sd.UpdateShadingEntityByLayer = false;
				sd.UpdateShadingEntityBuffer = true;
				if (sd.IsViewportBar)
				{
					sd.UpdateRange();
				}
				EndBufferingContainerNode();

				if (dialogMode)
					Application.ProgressBar.End();

				if (timingTest >= 1)
					Application.Timekeeper.End("ＣＧ\t");
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Layer-driven refresh of the main document only. It does not clear sd's entities first,
		/// and passes true as an extra option to the worker.
		/// </summary>
		public void UpdateShadingEntityByLayer()
		{
			if (shadingDocument != null)
			{
				int timingTest = 0;

				if (Application.Debug && Application.get_Debug("描画データ作成時間"))
				{
					timingTest = 1;
					Application.Timekeeper.Start();
				}

				var dialogMode = Application.ProgressBar.Enabled == false;
				var dialogText = "ＣＧデータの作成";

				if (dialogMode)
				{
					var count = 0;
					foreach (var item in entities.Values)
						if ((item.id & 0xff) == 1)
							count++;
					foreach (var item in externalReferenceDatabases)
						foreach (var item2 in item.Database.entities.Values)
							if ((item2.id & 0xff) == 1)
								count++;
					Application.ProgressBar.Start(false, dialogText, 0, count, 1, EntityPartitionSize);
				}

				var viewport = viewports[shadingDocument.ViewportID];

				var setShadingEntity = new Action<DbEntity>(new ValleLia.Databases.ParallelProcessing.SetShadingEntityOfShading(shadingDocument, viewport, true, dialogMode).SetShadingEntity);

				try
				{
					try
					{
						FindBackupEntityMode = true;

						Application.PropertyInfos.BeginParallel();
						Application.ParallelProcessing.Start();
						var result = System.Threading.Tasks.Parallel.ForEach(entities.Values, setShadingEntity);
					}
					finally
					{
						FindBackupEntityMode = false;

						Application.ParallelProcessing.End();
						Application.PropertyInfos.EndParallel();
					}

					// ＣＧの作成は終了

					var createShadingBuffer = false;
					foreach (var item in entities.Values)
					{
						var cg = item.ParallelBuffer;
						if (cg != null)
						{
							if (cg is ShadingEntity shadingEntity)
							{
								shadingDocument.Entities.Add(shadingEntity);
								item.ParallelBuffer = null;
								createShadingBuffer = true;
							}
						}
					}
					// When any entity produced a new shading entity, the buffer is cleared and
					// rebuilt. Otherwise only the opacity of each buffered item is re-read from
					// its layer.
					if (createShadingBuffer)
					{
						shadingDocument.ClearShadingEntitiesBuffer(false);
						shadingDocument.UpdateShadingEntityBuffer = true;
					}
					else
					{                   // it is no need to update if there is no shading entity
						if (shadingDocument.EntitiesBuffer != null)
						{
							foreach (var item in shadingDocument.EntitiesBuffer.List)
							{
								item.Opacity = GetLayerOpacity(item.LayerID);
							}
						}
					}

					// 外部データベースの図形データのＣＧデータの作成
					foreach (var item in externalReferenceDatabases)
					{
						// 外部データベースの図形データのＣＧデータの作成
						var e = shadingDocument.FindExternalShadingEntities(item.SettingItem.ID);
						// External entities already in the document are updated by layer, and
						// missing ones are created from scratch.
						if (e != null)
						{
							item.Database.UpdateExternalShadingEntitiesByLayer(shadingDocument, e, viewport, item.SettingItem, dialogMode);
						}
						else
						{
							var cgbuffer1 = item.Database.CreateExternalShadingEntitiesForParallel(shadingDocument, viewport, item.SettingItem, dialogMode);
							shadingDocument.AddExternalShadingEntities(item.SettingItem, cgbuffer1);
						}
					}
				}
				catch (System.Exception exception)
				{
					foreach (var entity in entities.Values)
					{
						var se = entity.ParallelBuffer as ShadingEntity;
						if (se != null)
						{
							if (se is IDisposable disposable)
							{
								disposable.Dispose();
							}
							entity.ParallelBuffer = null;
						}
					}
					foreach (var item in externalReferenceDatabases)
						foreach (var entity in item.Database.entities.Values)
						{
							var se = entity.ParallelBuffer as ShadingEntity;
							if (se != null)
							{
								if (se is IDisposable disposable)
								{
									disposable.Dispose();
								}
								entity.ParallelBuffer = null;
							}
						}

					GC.Collect();

					if (Application.Debug)
					{
						string br = "\n";
						Application.MessageBox.ShowError("ＣＧデータの作成中にエラーが発生しました。" + br + exception.Message);

						if (exception is AggregateException aggregateException)
						{
							foreach (var innerException in aggregateException.InnerExceptions)
							{
								Application.Message.Normal(innerException.Message);
								Application.Message.Normal(innerException.StackTrace);
							}
						}
						else
						{
							Application.Message.Normal(exception.Message);
							Application.Message.Normal(exception.StackTrace);
						}
					}

					if (exception is OutOfMemoryException)
					{
						Application.Message.Error("メモリ不足のためＣＧの表示ができません。");
					}
					else
					{
						string closing = ")";
						string opening = "(";
						Application.Message.Error("システムエラーのためＣＧ表示ができません。" + opening + exception.Message + closing);
					}
				}

				if (Application.get_Debug("ValleLia.Drawing.PartsSearchPanel.DebugCG"))
				{
					foreach (var e in shadingDocument.Entities.Values)
					{
						var entity = FindEntity(e.ID);
						if (entity.FixColor == 0 && e.Opacity > 25)
							e.Opacity = 25;
					}
				}

				// Only the by-layer flag is cleared; UpdateShadingEntity and the buffer flag keep
				// their values.
				shadingDocument.UpdateShadingEntityByLayer = false;

				if (dialogMode)
					Application.ProgressBar.End();

				if (timingTest >= 1)
					Application.Timekeeper.End("ＣＧ\t");
			}
			GC.KeepAlive(this);
		}


		public void UpdateShadingEntityOfViewportBar(int no)
		{
			ShadingInfo shadingInfo;

			// no must be a valid index into shadingInfosOfViewportBar, or the array access throws.
			// An empty slot is ignored.
			shadingInfo = shadingInfosOfViewportBar[no];
			if (shadingInfo != null)
				UpdateShadingEntity(shadingInfo.ShadingDocument);
		}


		/// <summary>
		/// Removes an entity's shading entity and base-line item from sd, clearing the buffer only
		/// when a shading entity was actually present.
		/// </summary>
		public void RemoveShadingEntity(ValleLia.Shading.ShadingDocument sd, uint entityID)
		{
			if (sd != null)
			{
				if (sd.Entities.Contains(entityID))
				{
					sd.Entities.Remove(entityID);
					sd.ClearShadingEntitiesBuffer(false);
				}
				sd.RemoveArchiBaseLineItem(entityID);
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Removes the entity from the main document and from every non-null viewport-bar document.
		/// </summary>
		public void RemoveShadingEntity(uint entityID)
		{
			ShadingDocument sd;
			ShadingInfo shadingInfo;

			sd = shadingDocument;
			if (sd != null)
				RemoveShadingEntity(sd, entityID);

			for (int i = 0; i < shadingInfosOfViewportBar.Length; i++)
			{
				shadingInfo = shadingInfosOfViewportBar[i];
				if (shadingInfo != null)
					RemoveShadingEntity(shadingInfo.ShadingDocument, entityID);
			}
		}


		public void RedrawShading()
		{
			Document document;

			document = this.document;
			if (document != null)
				document.RedrawShading();
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Marks the main and all bar documents for a full rebuild. The main document is redrawn
		/// directly, and bar documents through their layout via Layout.ToViewportBarID.
		/// </summary>
		public void SetUpdateShadingEntity()
		{
			ShadingDocument sd;
			ShadingInfo shadingInfo;

			sd = shadingDocument;
			if (sd != null)
			{
				sd.UpdateShadingEntity = true;
				RedrawShading();
			}

			for (int i = 0; i < shadingInfosOfViewportBar.Length; i++)
			{
				shadingInfo = shadingInfosOfViewportBar[i];
				if (shadingInfo != null)
				{
					shadingInfo.ShadingDocument.UpdateShadingEntity = true;
					SetRedrawLayout(Layout.ToViewportBarID(i));
				}
			}
			GC.KeepAlive(this);
		}


		public void SetUpdateShadingEntityByLayer()
		{
			ShadingDocument sd;

			sd = shadingDocument;
			if (sd != null)
			{
				sd.UpdateShadingEntityByLayer = true;
				RedrawShading();
			}
		}

		/// <summary>
		/// Only a change of scene on an existing main document triggers work. The buffer is cleared
		/// with true and both buffer and layer updates are queued before redrawing.
		/// </summary>
		public void SetUpdateShadingEntityByScene(uint viewportID)
		{
			ShadingDocument sd;
			sd = shadingDocument;
			if ((sd != null) && (sd.ViewportID != viewportID))
			{
				// シーン番号が変わった場合は
				// 図形のＣＧを作り直し（１次製品線のＣＧの作り直しなどのために）
				// バッファのＣＧは削除し
				// シーン番号の変更に関わる設定（１次製品線）の見直しをする
				sd.ViewportID = viewportID;
				shadingDocument.ClearShadingEntitiesBuffer(true);
				shadingDocument.UpdateShadingEntityBuffer = true;
				shadingDocument.UpdateShadingEntityByLayer = true;
				RedrawShading();
			}
		}

		/// <summary>
		/// The panel fit runs whenever a document and panel exist, even when the scene id did not
		/// change.
		/// </summary>
		public void SetUpdateShadingEntityByScene(ValleLia.Shading.ShadingView view, uint viewportID)
		{
			this.SetUpdateShadingEntityByScene(viewportID);

			if (this.shadingDocument != null && this.ShadingPanel != null)
			{
				this.ShadingPanel.ShadingPanelEntityFit(view);
			}

			GC.KeepAlive(this);
		}


		/// <summary>
		/// A viewport change matters only when the main document currently shows that viewport.
		/// </summary>
		public void SetUpdateShadingEntityByViewport(uint viewportID)
		{
			ShadingDocument sd;

			sd = shadingDocument;
			if ((sd != null) && (sd.ViewportID == viewportID))
			{
				sd.UpdateShadingEntity = true;
				RedrawShading();
			}
		}
	}
}
