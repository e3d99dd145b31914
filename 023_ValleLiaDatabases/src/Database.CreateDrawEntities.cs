/*
 * Builds and refreshes the draw entities that layouts and viewports show for this database's
 * entities. It also builds draw entities for external reference databases placed at an offset, and
 * shading entities for a shading document. In the parallel methods, each entity's ParallelBuffer
 * carries its draw entity through the work. An existing entry may be moved there first.
 * Parallel.ForEach then runs a worker action with the application's parallel state switched on,
 * and the results are gathered back from ParallelBuffer in the database's entity order. The
 * single-entity methods and the CreateDrawEntity overloads work serially: a print or draw test,
 * then an optional clip-range test, then creation by the entity.
 * ClearDrawEntityOfBufferForParallel empties whatever draw entities are left in the buffers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using ValleLia.Math;
using ValleLia.Forms.Controls;

using PointF = System.Drawing.PointF;
namespace ValleLia.Databases{
	public partial class Database
	{
		#region 作図関係メソッド

        /// <summary>
        /// Rebuilds a layout's whole draw list after a layers-panel change. An entity whose draw
        /// entity is already in the layout keeps it. Any other entity is created in parallel only
        /// when display is true, its layer ID is nonzero, and layerIDs is null or contains that ID.
        /// With display false nothing new is created, so only reused draw entities come back.
        /// </summary>
        protected void SetDrawEntitiesToLayoutByLayersPanel(ValleLia.Drawing.Layout layout, ValleLia.Tools.UInt32Collection layerIDs, bool display)
        {
            //表示するレイヤで絞った図形リスト
            DbEntities enrtities = new DbEntities();

            foreach (var entity in entities.Values)
            {
                var eid = entity.id;
                // RemoveList takes this entity's existing draw entity out of the layout list and
                // parks it in ParallelBuffer. A null result means none exists and the entity
                // becomes a creation candidate, so reused and new entries are gathered the same
                // way below.
                var lde = layout.DrawEntities.RemoveList(eid);
                entity.ParallelBuffer = lde;
                if (lde == null)
                {
                    // Layer ID 0 entities are never created here. For example, with display true
                    // and layerIDs {5, 7}, an entity on layer 5 is queued and one on layer 6 is
                    // not.
                    if (entity.LayerID != 0 && display)
                    {
                        if (layerIDs == null || layerIDs.Contains(entity.LayerID))
                        {
                            enrtities.Add(entity);
                        }
                    }
                }
            }
            // Whatever RemoveList left in the layout list is handed to DeleteList; the draw
            // entities taken out above sit in ParallelBuffer and are added back below.
            layout.DrawEntities.DeleteList();
            layout.CreateDrawEntityMode = ValleLia.Drawing.CreateDrawEntityMode.Normal;
            // The action is called once per queued entity on worker threads, and its results are
            // read back from ParallelBuffer, not from Parallel.ForEach.
            Action<DbEntity> action = new ParallelProcessing.SetDrawEntityOfLayout(this, layout, true).SetDrawEntity;
            FindBackupEntityMode = true;//FindBackupEntityで並列処理が必要
            // Parallel state is entered property infos first, then processing, and is left in
            // reverse order in the finally block, so an exception from an action still resets
            // FindBackupEntityMode and both states.
            Application.PropertyInfos.BeginParallel();
            Application.ParallelProcessing.Start();
            try
            {
                // Parallel.ForEach returns only after every queued entity is processed, so the
                // gathering loops below see finished buffers.
                var plr = System.Threading.Tasks.Parallel.ForEach(enrtities.Values, action);
            }
            finally
            {
                FindBackupEntityMode = false;
                Application.ParallelProcessing.End();
                Application.PropertyInfos.EndParallel();
            }

            //順番を元のエンティティの並び順にする
            foreach (var entity in entities.Values)
            {
                // Two passes over all entities: first those with FixColor 0, then the rest, each
                // in the database's entity order. For example, entities A(0), B(3), C(0) end up as
                // A, C, B in the layout list.
                if (entity.FixColor == 0)
                {
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null)
                    {
                        layout.DrawEntities.Add(de);
                        // The slot is emptied once its draw entity is in the list, so the second
                        // pass cannot add it again and the next parallel run starts clean.
                        entity.ParallelBuffer = null;
                    }
                }
            }
            foreach (var entity in entities.Values)
            {
                if (entity.FixColor != 0)
                {
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null)
                    {
                        layout.DrawEntities.Add(de);
                        entity.ParallelBuffer = null;
                    }
                }
            }
            // GC.KeepAlive keeps this database reachable up to this point; the other methods close
            // with the same call.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same rebuild for one viewport. An externalID of 0 means this database's own entities.
        /// Any other value picks one external reference, whose draw entities are rebuilt by the
        /// referenced database and stored for its setting item.
        /// </summary>
        protected void SetDrawEntitiesToViewportByLayersPanel(ValleLia.Drawing.Viewport viewport, uint externalID
            , ValleLia.Tools.UInt32Collection layerIDs, bool display)
        {
            uint viewportID = viewport.ID;

            // The viewport's entry in archiBaseLineLists is dropped first, for both own and
            // external rebuilds.
            this.archiBaseLineLists.Remove(viewportID);
            GC.KeepAlive(this);

            viewport.CreateDrawEntityMode = ValleLia.Drawing.CreateDrawEntityMode.Normal;
            if (externalID == 0)
            {
                //表示するレイヤで絞った図形リスト
                DbEntities enrtities = new DbEntities();

                foreach (var entity in this.entities.Values)
                {
                    // Entities flagged UpdateDrawEntityInUpdateDrawLayer are always queued for
                    // creation and skip the layer filter. Their old draw entity is not taken out
                    // by RemoveList here, so it stays in the list for DeleteList.
                    if (entity.UpdateDrawEntityInUpdateDrawLayer)
                    {
                        enrtities.Add(entity);
                    }
                    else
                    {
                        var eid = entity.id;
                        var lid = entity.LayerID;
                        var de = viewport.DrawEntities.RemoveList(eid);
                        entity.ParallelBuffer = de;
                        // With display false every entity counts as hidden. With display true,
                        // only one whose layer is missing from a non-null layerIDs does.
                        if (de == null && lid != 0)
                        {
                            //表示するレイヤ
                            bool hide = false;
                            if (display)
                            {
                                //表示するレイヤのみで表示
                                if (layerIDs != null)
                                {
                                    if (!layerIDs.Contains(lid)) hide = true;
                                }
                            }
                            else
                            {
                                hide = true;
                            }

                            // An entity listed in UpdateDrawEntityIDsForAutoHiddenLine under its
                            // ExternalID and id is drawn even when hidden. For example, display
                            // false with AutoHiddenLine on still creates a listed entity.
                            if (hide && viewport.AutoHiddenLine)
                            {
                                if (viewport.UpdateDrawEntityIDsForAutoHiddenLine.Contains(entity.ExternalID, entity.id))
                                {
                                    hide = false;
                                }
                            }

                            if (!hide)
                            {
                                enrtities.Add(entity);
                            }
                        }
                    }
                }
                // Leftover entries, including the old ones of flagged entities, go to DeleteList
                // before the parallel creation.
                viewport.DrawEntities.DeleteList();
            
                Action<DbEntity> action = new ParallelProcessing.SetDrawEntityOfViewport(this, viewport, false, false).SetDrawEntity;
                FindBackupEntityMode = true;//FindBackupEntityで並列処理が必要
                Application.PropertyInfos.BeginParallel();
                Application.ParallelProcessing.Start();
                try
                {
                    // As in the layout rebuild, the action's output is read from ParallelBuffer
                    // after every queued entity is done.
                    var plr = System.Threading.Tasks.Parallel.ForEach(enrtities.Values, action);
                }
                finally
                {
                    FindBackupEntityMode = false;
                    Application.ParallelProcessing.End();
                    Application.PropertyInfos.EndParallel();
                }

                //順番を元のエンティティの並び順にする
                foreach (var entity in this.entities.Values)
                {
                    // Same two-pass ordering as the layout rebuild: FixColor 0 entities first,
                    // then the nonzero ones, each in entity order.
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null && entity.FixColor == 0)
                    {
                        viewport.DrawEntities.Add(de);
                        entity.ParallelBuffer = null;
                    }
                }
                foreach (var entity in this.entities.Values)
                {
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null && entity.FixColor != 0)
                    {
                        viewport.DrawEntities.Add(de);
                        entity.ParallelBuffer = null;
                    }
                }
            }
            else
            {
                //外部参照の作図
                ExternalReferenceDatabases.Item item = this.externalReferenceDatabases.Find(externalID);
                // An unknown externalID leaves the viewport's external lists as they are, apart
                // from the sort below.
                if (item != null)
                {
                    // The previous draw entities for this reference are passed in, so the
                    // referenced database can reuse unchanged entries instead of creating them
                    // again.
                    ValleLia.Drawing.DrawEntities lastDes = viewport.GetExternalDrawEntities(externalID);
                    ValleLia.Drawing.DrawEntities drawEntities = item.Database.CreateExternalDrawEntitiesByLayersPanel(viewport, layerIDs,
                        display, item.SettingItem, false, lastDes);
                    // An empty result removes the reference's entry by its setting item ID instead
                    // of storing an empty list.
                    if (drawEntities.Count > 0)
                    {
                        //作図リスト
                        viewport.AddExternalDrawEntities(item.SettingItem, drawEntities,
                            item.Database.patterns);
                    }
                    else
                    {
                        viewport.RemoveExternalDrawEntities(item.SettingItem.ID);
                    }
                }
                // The sort runs even when the reference was not found, ordering the external lists
                // by externalReferenceSetting.
                viewport.SortExternalDrawEntities(this.externalReferenceSetting);
            }
            if (viewport.AutoHiddenLine)
            {
                // Once the rebuild is done, the pending auto-hidden-line IDs for this externalID
                // are removed, including externalID 0 for own entities.
                viewport.UpdateDrawEntityIDsForAutoHiddenLine.Remove(externalID);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウトに図形を設定する
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="entity"></param>
        protected void SetDrawEntityToLayout(ValleLia.Drawing.Layout layout, DbEntity entity)
        {
            //作図の更新
            uint cid = entity.id;
            // An existing draw entity is kept as it is; only a missing one is created.
            ValleLia.Drawing.DrawEntity de = layout.DrawEntities.Find(cid);
            if (de == null)
            {
                // Normal entities are drawn from themselves and Edit entities from their backup;
                // any other status creates nothing.
                if (entity.status == EntityStatus.Normal)
                {
                    layout.CreateDrawEntityMode = ValleLia.Drawing.CreateDrawEntityMode.Normal;
                    GC.KeepAlive(this);
                    de = this.CreateDrawEntity(layout, entity);
                }
                else if (entity.status == EntityStatus.Edit)
                {
                    if (entity.backup != null)
                    {
                        // FindBackupEntityMode is on only around the backup drawing and is reset
                        // in finally, even if creation throws.
                        this.FindBackupEntityMode = true;
                        try
                        {
                            de = this.CreateDrawEntity(ValleLia.Drawing.CreateDrawEntityMode.Normal, layout, entity.backup);
                            if (de != null)
                            {
                                //レイヤー非表示時にUndo/Redoを実行するとbackupOfDrawEntityがnullになり、シンプル図形になってしまうので
                                de.Entity = entity;
                            }
                        }
                        finally
                        {
                            this.FindBackupEntityMode = false;
                        }
                    }
                }
                if (de != null)
                {
                    layout.DrawEntities.Add(de);
                }
            }
            else
            {
                //レイヤがオフでもアーキトレースが存在したらこれは実行しないこと
                if (!de.DrawLayer.Display)
                {
                    // An existing draw entity whose layer is hidden is deleted by entity id,
                    // except when building a layer thumbnail, which keeps it.
                    if (!layout.LayerThumbnail)
                    {
                        uint in_cid = entity.id;
                        layout.DrawEntities.Delete(in_cid);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Thumbnail variant: only Create-status entities without a draw entity get one, and
        /// existing entries are never removed here, whatever their layer's display state.
        /// </summary>
        protected void SetDrawEntityToLayoutThumbnail(ValleLia.Drawing.Layout layout, DbEntity entity)
        {
            //作図の更新
            uint cid = entity.id;
            ValleLia.Drawing.DrawEntity de = layout.DrawEntities.Find(cid);
            if (de == null)
            {
                if (entity.status == EntityStatus.Create)
                {
                    layout.CreateDrawEntityMode = ValleLia.Drawing.CreateDrawEntityMode.Normal;
                    GC.KeepAlive(this);
                    de = this.CreateDrawEntity(layout, entity);
                }
                if (de != null)
                {
                    layout.DrawEntities.Add(de);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューポートに図形を設定する
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="entity"></param>
        protected void SetDrawEntityToViewport(ValleLia.Drawing.Viewport viewport, DbEntity entity)
        {
            //作図の更新
			uint cid = entity.id;
            ValleLia.Drawing.DrawEntity de = viewport.DrawEntities.Find(cid);
			if(de == null)
			{
				// Same status rules as the layout version: Normal is drawn from the entity, Edit
				// from its backup, and other statuses produce nothing.
				if(entity.status == EntityStatus.Normal)
				{
					viewport.CreateDrawEntityMode = ValleLia.Drawing.CreateDrawEntityMode.Normal;
                    GC.KeepAlive(this);
					de = this.CreateDrawEntity(viewport, entity);
				}
				else if(entity.status == EntityStatus.Edit)
				{
					if(entity.backup != null)
					{
						this.FindBackupEntityMode = true;
						try
						{
                            de = this.CreateDrawEntity(ValleLia.Drawing.CreateDrawEntityMode.Normal, viewport, entity.backup);
                            if (de != null)
							{
								//レイヤー非表示時にUndo/Redoを実行するとbackupOfDrawEntityがnullになり、シンプル図形になってしまうので
								de.Entity = entity;
							}
						}
						finally
						{
							this.FindBackupEntityMode = false;
						}
					}
				}
				if(de != null)
				{
					viewport.DrawEntities.Add(de);
				}
			}
			else
			{
                //アイソメ、固定スケールだと、まだ更新されていないってのは確かにあるので
				//レイヤがオフでもアーキトレースが存在したらこれは実行しないこと
                if (!de.DrawLayer.Display)
				{
					//Thumbnailから呼び出されている場合はこの処理は行わない
					if(!viewport.LayerThumbnail)
					{
						uint in_cid = entity.id;
						// Deletes the existing draw entity on a hidden layer, unless the viewport
						// is building a layer thumbnail.
						viewport.DrawEntities.Delete(in_cid);
					}
				}
			}
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 並列演算時で使用する、ParallelBuffer内に格納されている図形をClearメソッドを呼んで解体
        /// この処理が無いととてつもなくメモリの使用量が大変なことになる
        /// ※道程は、ガベージコレクタの解体処理のスレッドが占有を増え過ぎた図形のParallelBufferを
        ///   解体に時間を要し、放置されるため。(複雑な図形になると一つのParallelBufferが100MB超えも珍しくない)
        /// </summary>
        protected void ClearDrawEntityOfBufferForParallel()
        {
            //本データベース
            foreach (var entity in this.entities.Values)
            {
                // Covers this database's entities, then each external reference database's, then
                // the frame reference database's. Only buffers holding a DrawEntity are cleared
                // and emptied; other contents stay in the slot.
                var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                if (de != null)
                {
                    de.Clear();
                    entity.ParallelBuffer = null;
                }
            }

            //外部参照先データベース
            foreach (ExternalReferenceDatabases.Item erditem in this.externalReferenceDatabases)
            {
                foreach (var entity in erditem.Database.entities.Values)
                {
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null)
                    {
                        de.Clear();
                        entity.ParallelBuffer = null;
                    }
                }
            }

            //フレーム用の外部参照先データベース
            var fref_db = this.frameExternalReferenceDatabase;
            // When the frame reference database is null, only the first two sets are cleared.
            if (fref_db != null)
            {
                foreach (var entity in fref_db.entities.Values)
                {
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null)
                    {
                        de.Clear();
                        entity.ParallelBuffer = null;
                    }
                }
            }
            GC.KeepAlive(this);
        }
        #endregion


		#region 図形の作画
        /// <summary>
        /// 在処の図形に対し、作図できる場合は、その図形を作成する。
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.CreateDrawEntityMode mode, ValleLia.Drawing.IDrawingSurface drawingSurface, DbEntity entity, bool forFit)
        {
            // The mode is written onto the surface and stays set after return, so later
            // CreateDrawEntity calls on the same surface use it.
            drawingSurface.CreateDrawEntityMode = mode;
            GC.KeepAlive(this);
            return this.CreateDrawEntity(drawingSurface, entity, forFit);
        }
        /// <summary>
        /// Same as the overload above with forFit false, so clipping applies.
        /// </summary>
        public ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.CreateDrawEntityMode mode, ValleLia.Drawing.IDrawingSurface drawingSurface, DbEntity entity)
        {
            drawingSurface.CreateDrawEntityMode = mode;
            GC.KeepAlive(this);
            return this.CreateDrawEntity(drawingSurface, entity, false);
        }
        /// <summary>
        /// Returns null when the entity is not to be printed (Print mode) or drawn (any other
        /// mode). It also returns null when clipping is on and the entity's range is invalid or
        /// outside the clip range. Otherwise the entity builds its own draw entity.
        /// </summary>
        public ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, DbEntity entity, bool forFit)
		{
			if(drawingSurface.CreateDrawEntityMode == ValleLia.Drawing.CreateDrawEntityMode.Print)
			{
				//更新が必要
				if(!entity.IsPrint(drawingSurface))
				{
                    GC.KeepAlive(this);
					return null;
				}
			}
			else
			{
				if(!entity.IsDraw(drawingSurface))
				{
                    GC.KeepAlive(this);
					return null;
				}
			}
            // forFit skips the clip test altogether, so a fit-to-extent pass gets every drawable
            // entity.
            if (!forFit)//図形全体にFitしようとするとエラー発生するオブジェと同じで
            {
                //クリッピング指定
                if (drawingSurface.ClipCreateDrawEntity || drawingSurface.LayerThumbnail)
                {
                    var range = entity.GetDrawRange(drawingSurface);
                    // For example, a range of width 12 and height 0 goes on to the intersection
                    // test, while a width of -1 returns null without testing.
                    if (range.Width >= 0 && range.Height >= 0)//座標値の最大値を計算するとWidth,Heightに-の値が設定される
                    {
                        if (!drawingSurface.IntersectsClipRange(range))
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
            }
            //作図
            var res = entity.CreateDrawEntity(drawingSurface);
            GC.KeepAlive(this);
            return res;
        }
        public ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, DbEntity entity)
		{
            return CreateDrawEntity(drawingSurface, entity, false);
		}

		/// <summary>
		/// エンティティから図面作成エンティティを作成します
		/// </summary>
		/// <returns></returns>
		public ValleLia.Drawing.DrawEntity CreateExternalDrawEntity(ValleLia.Drawing.Viewport viewport, System.Drawing.PointF offset, DbEntity entity)
		{
            // Viewport-only variant for external references. It makes the same print or draw test,
            // then tests clipping on the range shifted by offset, and has no forFit bypass.
            if (viewport.CreateDrawEntityMode == ValleLia.Drawing.CreateDrawEntityMode.Print)
			{
				//更新が必要
				if(!entity.IsPrint(viewport))
				{
                    GC.KeepAlive(this);
					return null;
				}
			}
			else
			{
				if(!entity.IsDraw(viewport))
				{
                    GC.KeepAlive(this);
					return null;
				}
			}

			//クリッピング指定
            if (viewport.ClipCreateDrawEntity || viewport.LayerThumbnail)
			{
				var range = entity.GetDrawRange(viewport);
				if(range.Width >= 0 && range.Height >= 0)//座標値の最大値を計算するとWidth,Heightに-の値が設定される
				{
					// For example, a range at X 10, Y 4 with offset (5, -2) is tested at (15, 2);
					// the shifted range is used only for this intersection test.
					var x = range.X;
					range.X = (float)(offset.X + x);
					var y = range.Y;
					range.Y = (float)(offset.Y + y);

					//クリッピングエリア内で無ければ？
					if(!viewport.IntersectsClipRange(range))
					{
                        GC.KeepAlive(this);
						return null;
					}
				}
				else
				{
                    GC.KeepAlive(this);
					return null;
				}
			}
			//作図
			var res = entity.CreateDrawEntity(viewport);
            GC.KeepAlive(this);
            return res;
		}

        /// <summary>
        /// 外部参照の図形なので、レイアウトに作図エンティティを作ります。
        /// </summary>
        /// <returns></returns>
        protected ValleLia.Drawing.DrawEntities CreateExternalDrawEntities(ValleLia.Drawing.CreateDrawEntityMode mode
            , ValleLia.Drawing.Viewport viewport, ValleLia.Tools.ExternalReferenceSetting.Item ersItem, bool progress, ValleLia.Drawing.DrawEntities lastDrawEntities)
        {
            // Serial build for an external reference. Each entity reuses its draw entity from
            // lastDrawEntities when one is found there; otherwise one is created at the
            // reference's offset.
            ValleLia.Drawing.DrawEntities res = new ValleLia.Drawing.DrawEntities();
            viewport.CreateDrawEntityMode = mode;
            // BeginExternal receives this database's viewport named by the setting item's
            // ReferenceViewportID, and is paired with EndExternal in finally, which runs even if
            // creation throws.
            viewport.BeginExternal(this.viewports[ersItem.ReferenceViewportID], ersItem);
            try
            {
                ValleLia.Math.Matrix matrix = viewport.ToPaperMatrix;
				// The base point goes through the viewport's paper matrix, is scaled, and is
				// converted to PointF. For example, with an identity matrix and scale 2, a base
				// point (3, 4) gives an offset of (6, 8).
				var p = (ersItem.BasePoint * matrix * viewport.Scale);
				var offset = p.op_Implicit();
                foreach (var en in this.entities.Values)
                {
                    ValleLia.Drawing.DrawEntity de = null;
                    if(lastDrawEntities != null)
                    {
                        var xde = lastDrawEntities.Find(en.id);
                        de = xde;
                    }
                    if (de == null)
                    {
                        ValleLia.Drawing.DrawEntity de2 = this.CreateExternalDrawEntity(viewport, offset, en);
                        if (de2 != null)
                        {
                            res.Add(de2);
                        }
                    }
                    else
                    {
                        // Only a reused entry on a displayed layer is taken out of
                        // lastDrawEntities and returned. One on a hidden layer stays in
                        // lastDrawEntities and is left out of the result.
                        if (de.DrawLayer.Display)
                        {
                            //表示レイヤー
                            //1979.「[0102]　外部参照したﾄﾚｰｽを表示OFFにしているのに、線が表示されてしまう。」
                            //Undo時にターゲットとなる図形を使うと、対象の図形を作成しなおせなくなるので、ターゲットとしない
                            lastDrawEntities.Remove(de.ID);
                            res.Add(de);
                        }
                    }
                    if (progress)
                    {
                        // When PerformStep returns true, the loop stops and DeleteAll discards
                        // everything gathered so far, so the caller gets an emptied list.
                        if (Application.ProgressBar.PerformStep())
                        {
                            res.DeleteAll();
                            break;
                        }
                    }
                }
            }
            finally
            {
                viewport.EndExternal();
            }
            GC.KeepAlive(this);
            return res;
        }
        /// <summary>
        /// Builds draw entities for all of this database's entities on the layout, which
        /// temporarily takes id as its ID and the original ID as ReferenceSourceID.
        /// </summary>
        protected ValleLia.Drawing.DrawEntities CreateExternalDrawEntities(ValleLia.Drawing.CreateDrawEntityMode mode, ValleLia.Drawing.Layout layout, uint id)
        {
            ValleLia.Drawing.DrawEntities res = new ValleLia.Drawing.DrawEntities();

            uint id_b = layout.ID;
            try
            {
                layout.ID = id;
                layout.ReferenceSourceID = id_b;
                foreach (var en in entities.Values)
                {
                    ValleLia.Drawing.DrawEntity de = this.CreateDrawEntity(mode, layout, en);
                    if (de != null)
                    {
                        res.Add(de);
                    }
                }
            }
            finally
            {
                //変更前の状態に再度変更
                layout.ID = id_b;
                // The finally restores the original ID even if creation throws, and sets
                // ReferenceSourceID to 0 rather than to the value it held before the call.
                layout.ReferenceSourceID = 0;
            }

            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Parallel external viewport build without layer filtering. It does not set the draw mode,
        /// so the viewport's current mode applies. Every entity goes to the worker action, and
        /// whatever each one leaves in ParallelBuffer is returned in entity order.
        /// </summary>
        protected ValleLia.Drawing.DrawEntities CreateExternalDrawEntitiesForParallel(ValleLia.Drawing.Viewport viewport
            , ValleLia.Tools.ExternalReferenceSetting.Item ersItem, bool progress, ValleLia.Drawing.DrawEntities lastDrawEntities)
        {
            ValleLia.Drawing.DrawEntities res = new ValleLia.Drawing.DrawEntities();
            viewport.BeginExternal(this.viewports[ersItem.ReferenceViewportID], ersItem);
            Application.PropertyInfos.BeginParallel();
            Application.ParallelProcessing.Start();
            try
            {
                if (lastDrawEntities != null)
                {
                    foreach (var en in this.entities.Values)
                    {
                        var eid = en.id;
                        // Moves each entity's previous draw entity out of lastDrawEntities into
                        // ParallelBuffer before the action runs. When lastDrawEntities is null,
                        // the buffers are left as they were.
                        en.ParallelBuffer = lastDrawEntities.Remove(eid);
                    }
                }

                // Same offset as the serial build: base point through the paper matrix, times the
                // viewport scale.
                ValleLia.Math.Matrix matrix = viewport.ToPaperMatrix;
                var p = (ersItem.BasePoint * matrix * viewport.Scale);
                PointF offset = p.op_Implicit();

                Action<DbEntity> action = new ParallelProcessing.SetExternalDrawEntityOfViewport(this, viewport, offset, true, progress).SetDrawEntity;
                var plr = System.Threading.Tasks.Parallel.ForEach(this.entities.Values, action);
                foreach (var entity in this.entities.Values)
                {
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null)
                    {
                        res.Add(de);
                        entity.ParallelBuffer = null;
                    }
                }
            }
            finally
            {
                viewport.EndExternal();
                Application.ParallelProcessing.End();
                Application.PropertyInfos.EndParallel();
            }
            GC.KeepAlive(this);
            return res;
        }
        /// <summary>
        /// Parallel layout variant with the same temporary ID swap as the serial one. ID and
        /// ReferenceSourceID are restored in finally before the parallel state is left.
        /// </summary>
        protected ValleLia.Drawing.DrawEntities CreateExternalDrawEntitiesForParallel(ValleLia.Drawing.Layout layout, uint id)
        {
            ValleLia.Drawing.DrawEntities res = new ValleLia.Drawing.DrawEntities();

            uint id_b = layout.ID;
            Application.PropertyInfos.BeginParallel();
            Application.ParallelProcessing.Start();
            try
            {
                layout.ID = id;
                layout.ReferenceSourceID = id_b;
                
                Action<DbEntity> action = new ParallelProcessing.SetExternalDrawEntityOfLayout(this, layout, true).SetDrawEntity;
                var plr = System.Threading.Tasks.Parallel.ForEach(this.entities.Values, action);
                foreach (var entity in this.entities.Values)
                {
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null)
                    {
                        res.Add(de);
                        entity.ParallelBuffer = null;
                    }
                }
            }
            finally
            {
                layout.ID = id_b;
                layout.ReferenceSourceID = 0;
                Application.ParallelProcessing.End();
                Application.PropertyInfos.EndParallel();
            }

            GC.KeepAlive(this);
            return res;
        }
        /// <summary>
        /// 外部参照用の作図図形作成(レイヤ別データ作成)
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="ersItem"></param>
        /// <param name="progress"></param>
        /// <param name="lastDrawEntities"></param>
        /// <returns></returns>
        protected ValleLia.Drawing.DrawEntities CreateExternalDrawEntitiesByLayersPanel(ValleLia.Drawing.Viewport viewport
            , ValleLia.Tools.UInt32Collection layerIDs, bool display, ValleLia.Tools.ExternalReferenceSetting.Item ersItem, bool progress
            , ValleLia.Drawing.DrawEntities lastDrawEntities)
        {
            // Layers-panel build for an external reference, run on the referenced database. It
            // reuses entries from lastDrawEntities and filters the rest by display, layerIDs and
            // the auto-hidden-line list, like the own-entity viewport rebuild. Then it deletes
            // what remains of lastDrawEntities and creates the queued entities in parallel at the
            // reference's offset.
            ValleLia.Drawing.DrawEntities res = new ValleLia.Drawing.DrawEntities();
            viewport.BeginExternal(this.viewports[ersItem.ReferenceViewportID], ersItem);
            Application.PropertyInfos.BeginParallel();
            Application.ParallelProcessing.Start();
            try
            {
                //表示するレイヤで絞った図形リスト
                DbEntities enrtities = new DbEntities();

                foreach (var entity in this.entities.Values)
                {
                    // A flagged entity, or any entity when lastDrawEntities is null, is queued
                    // unconditionally. So with no previous list, every entity is created
                    // regardless of display and layerIDs.
                    if (!entity.UpdateDrawEntityInUpdateDrawLayer && lastDrawEntities != null)
                    {
                        var eid = entity.id;
                        var lde = lastDrawEntities.RemoveList(eid);
                        entity.ParallelBuffer = lde;
                        if (lde == null)
                        {
                            if (entity.LayerID != 0)
                            {
                                bool is_draw = display;

                                if (is_draw)//表示する
                                {
                                    //表示するレイヤで絞った図形リスト
                                    if (layerIDs != null)
                                    {
                                        //表示するレイヤ
                                        if (!layerIDs.Contains(entity.LayerID))
                                        {
                                            //表示しないデータ
                                            is_draw = false;
                                        }
                                    }
                                }

                                // For example, with display true and layerIDs {2}, an entity on
                                // layer 3 gets is_draw false. It is set back to true if
                                // AutoHiddenLine is on and its ID pair is listed.
                                if (!is_draw)//表示しないか、レイヤが無い場合、アーキトレース用の外部参照元残し
                                {
                                    if (viewport.AutoHiddenLine)
                                    {
                                        if (viewport.UpdateDrawEntityIDsForAutoHiddenLine.Contains(entity.ExternalID, entity.id))
                                        {
                                            is_draw = true;
                                        }
                                    }
                                }
                                if (is_draw)
                                {
                                    enrtities.Add(entity);
                                }
                            }
                        }
                    }
                    else
                    {
                        //作図良
                        enrtities.Add(entity);
                    }
                }
                //残りの削除
                if(lastDrawEntities != null){
                    // Whatever RemoveList left in lastDrawEntities goes to DeleteList; reused
                    // entries already sit in ParallelBuffer.
                    lastDrawEntities.DeleteList();
                }

                ValleLia.Math.Matrix matrix = viewport.ToPaperMatrix;
                var p = (ersItem.BasePoint * matrix * viewport.Scale);
                PointF offset = p.op_Implicit();

                // The fourth argument here is false, where the parallel build without layer
                // filtering passes true.
                Action<DbEntity> action = new ParallelProcessing.SetExternalDrawEntityOfViewport(this, viewport, offset, false, progress).SetDrawEntity;
                var plr = System.Threading.Tasks.Parallel.ForEach(enrtities.Values, action);
                // Results are gathered over all entities, not just queued ones, so reused entries
                // parked in ParallelBuffer are returned too.
                foreach (var entity in this.entities.Values)
                {
                    var de = entity.ParallelBuffer as ValleLia.Drawing.DrawEntity;
                    if (de != null)
                    {
                        res.Add(de);
                        entity.ParallelBuffer = null;
                    }
                }
            }
            finally
            {
                viewport.EndExternal();
                Application.ParallelProcessing.End();
                Application.PropertyInfos.EndParallel();
            }
            GC.KeepAlive(this);
            return res;
        }
        #endregion

        #region 変形図生成
        /// <summary>
        /// Serial shading build for an external reference: every entity steps the progress bar, and
        /// those passing IsShading that yield a non-null shading entity are returned.
        /// </summary>
        protected ValleLia.Shading.ShadingEntities CreateExternalShadingEntities(ValleLia.Shading.ShadingDocument shadingDocument, ValleLia.Drawing.Viewport viewport, ValleLia.Tools.ExternalReferenceSetting.Item ersItem)
		{
			ValleLia.Shading.ShadingEntities res = new ValleLia.Shading.ShadingEntities();

            // Without a viewport, a temporary one is made only when the setting item names a
            // nonzero reference viewport marked ReferenceViewportUsedInCG. Its scale comes from
            // the shading settings and it gets a new Layout; otherwise viewport stays null.
            if (viewport == null)//CGのChangeUnclearの作図で使用する場合、ビューポートが無くて
            {
                if (ersItem.ReferenceViewportID != 0)
                {
                    if (ersItem.ReferenceViewportUsedInCG)
                    {
                        viewport = new ValleLia.Drawing.Viewport();
                        viewport.Scale = ((ValleLia.Tools.ShadingCreateSettings)Application.ShadingSettings).Scale;
                        viewport.Layout = new ValleLia.Drawing.Layout();
                    }
                }
            }
            // BeginExternal and EndExternal run only when a viewport exists; with a null viewport,
            // IsShading and CreateShadingEntity receive null.
            if (viewport != null)
            {
                viewport.BeginExternal(this.viewports[ersItem.ReferenceViewportID], ersItem);
            }
            try
            {
                foreach (var en in entities.Values)
                {
                    // The step runs before the shading test, so skipped entities advance the bar
                    // too. Its return value is ignored, unlike in the serial draw-entity build.
                    Application.ProgressBar.PerformStep();
                    if (en.IsShading(viewport))
                    {
                        ValleLia.Shading.ShadingEntity se = en.CreateShadingEntity(shadingDocument, viewport);
                        if (se != null)
                        {
                            res.Add(se);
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
            return res;
		}

        /// <summary>
        /// Parallel shading build with the same temporary-viewport rule. The worker action runs
        /// over all entities, and the shading entities found in ParallelBuffer are returned in
        /// entity order.
        /// </summary>
        protected ValleLia.Shading.ShadingEntities CreateExternalShadingEntitiesForParallel(ValleLia.Shading.ShadingDocument shadingDocument, ValleLia.Drawing.Viewport viewport
            , ValleLia.Tools.ExternalReferenceSetting.Item ersItem, bool progress)
        {
            ValleLia.Shading.ShadingEntities res = new ValleLia.Shading.ShadingEntities();
            if (viewport == null)//CGのChangeUnclearの作図で使用する場合、ビューポートが無くて
            {
                if (ersItem.ReferenceViewportID != 0)
                {
                    if(ersItem.ReferenceViewportUsedInCG){
                        viewport = new ValleLia.Drawing.Viewport();
                        viewport.Scale = ((ValleLia.Tools.ShadingCreateSettings)Application.ShadingSettings).Scale;
                        viewport.Layout = new ValleLia.Drawing.Layout();
                    }
                }
            }
            if (viewport != null)
            {
                viewport.BeginExternal(this.viewports[ersItem.ReferenceViewportID], ersItem);
            }
            // Parallel state is entered after BeginExternal and left after EndExternal in the
            // finally block.
            Application.PropertyInfos.BeginParallel();
            Application.ParallelProcessing.Start();
            try
            {
                Action<DbEntity> action = new ParallelProcessing.SetExternalShadingEntityOfShading(shadingDocument, viewport, progress).SetShadingEntity;
                var plr = System.Threading.Tasks.Parallel.ForEach(this.entities.Values, action);
                foreach (var entity in this.entities.Values)
                {
                    // Only ShadingEntity values are taken from ParallelBuffer and their slots
                    // emptied; other contents stay where they are.
                    var de = entity.ParallelBuffer as ValleLia.Shading.ShadingEntity;
                    if (de != null)
                    {
                        res.Add(de);
                        entity.ParallelBuffer = null;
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
            GC.KeepAlive(this);
            return res;
        }

        #endregion
	}
}
