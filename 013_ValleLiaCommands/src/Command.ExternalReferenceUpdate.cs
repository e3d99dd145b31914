/*
 * This partial Command class keeps document-derived data in step: it refreshes the room
 * specification grid, moves or rotates model entities about the origin, and reconciles data read
 * from external reference databases. UpdateExternalMask is the main path for external references.
 * It applies the group mask argument, then sets up or revises the layer and floor masks of each
 * reference marked Loading according to the version it was last loaded with, and records its layer
 * names. It then applies the layer mask argument, derives group and group floor masks from the
 * per-layer masks, and prunes mask entries whose reference settings are gone.
 * UpdateExternalGroupMask and UpdateExternalGroupFloorMask each rebuild their own map from
 * reference setting ID to the layers holding at least one model entity, so only populated layers
 * shape a group's result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

using Viewport = ValleLia.Drawing.Viewport;
using Point = ValleLia.Math.Point;
using Layer = ValleLia.Drawing.Layer;
using Zone = ValleLia.Entities.General.Zone;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia.Commands
{
	/// <summary>
	/// <see cref="Document"/>を操作するコマンドの基底クラスです。
	/// </summary>
	public abstract partial class Command
	{
		// メソッド

		/// <summary>
		/// 室仕様値データビューを更新します。
		/// </summary>
		public void UpdateRoomSpecificationViewData()
		{			
			// Nothing is refreshed unless a document and panel exist and the selected
			// classification index lies in [0, RoomSpecificationSettings.Count); with 3 settings,
			// an index of -1 or 3 falls through to the final return.
			if (this.document != null && this.document.RoomSpecificationPanel != null) {
				if (this.document.RoomSpecificationPanel.ClassificationSelectedIndex >= 0) {
						if (this.document.RoomSpecificationPanel.ClassificationSelectedIndex < this.document.RoomSpecificationSettings.Count) {
							var floorAndRoomValueList = this.document.CreateRoomSpecificationValueList();
							// A null value list ends the refresh before the entity or the grid is
							// touched.
							if (floorAndRoomValueList == null) {
								GC.KeepAlive(this);
								return;
							}
							RoomSpecification roomSpecification = this.GetRoomSpecificationEntity();
							// The same list is first stored on the room specification entity under
							// the selected setting's Classification and then handed to the panel's
							// grid.
							roomSpecification.SetFloorAndRoomValueListNoBackup(this.document.RoomSpecificationSettings[this.document.RoomSpecificationPanel.ClassificationSelectedIndex].Classification, floorAndRoomValueList);
							this.document.RoomSpecificationPanel.UpdateDataGridView(floorAndRoomValueList);
							GC.KeepAlive(this);
							return;
						}
				}
			}

			// Every exit path calls GC.KeepAlive so this instance stays reachable until the method
			// returns.
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// 原点を移動します。
		/// </summary>
		/// <param name="vector"></param>
		public void MoveOrigin(Point vector)
		{
			// Viewports are handled first: each one's Offset becomes the vector converted to paper
			// coordinates by the view with the same ID in this.Viewports, and its clip boxes shift
			// by the negated vector.
			foreach (ValleLia.Entities.Drawing.Viewport viewport in this.database.get_Entities(typeof(ValleLia.Entities.Drawing.Viewport)))
			{
				Point pt = this.Viewports[viewport.ID].PointToPaper(vector);
				viewport.Offset = pt;
				var clip = viewport.Clip;
				if (clip != null)
				{
					Point p = -vector;
					clip.MoveBoxes(p);
					// Clip is assigned back after MoveBoxes so the shifted boxes reach the
					// viewport through its setter.
					viewport.Clip = clip;
				}
			}

			// Entities are moved by the reversed vector, so model content shifts opposite to the
			// origin change.
			Point p2 = vector;
			p2.Reverse();

			foreach (IMove entity in this.database.FindEntities(typeof(IMove)))
			{
				MoveArg arg = new MoveArg();
				arg.MoveVector = p2;
				// Entities derived from CommonEntity move only when IsModel is true; any other
				// IMove implementer always moves.
				CommonEntity commonEntity = entity as CommonEntity;
				if (commonEntity != null) {
					if (commonEntity.IsModel) {
						entity.Move(arg);
					}
				} else {
					entity.Move(arg);
				}
			}

			// Section view marks are shifted by adding the reversed vector to BasePoint directly
			// rather than through Move.
			foreach (SectionViewMark entity in this.database.get_Entities(typeof(SectionViewMark)))
			{
				entity.BasePoint += p2;
			}
		}

		/// <summary>
		/// Z軸中心に原点を中心に回転移動します。
		/// </summary>
		/// <param name="angle"></param>
		/// <param name="basePoint"></param>
		public void RotateZOrigin(double angle, Point basePoint)
		{
			// A zero angle returns immediately, so nothing is collected or rotated.
			if (angle == 0) {
				return;
			}
			
			// Collects every IRotate entity, keeping CommonEntity instances only when IsModel is
			// set; the same set is passed to each Rotate call and to the container grouping below.
			DbEntities entities = new DbEntities();
			foreach (DbEntity entity in this.database.FindEntities(typeof(IRotate)))
			{
				CommonEntity commonEntity = entity as CommonEntity;
				if (commonEntity != null)
				{
					if (commonEntity.IsModel) {
						entities.Add(entity);
					}
				}
				else
				{
					entities.Add(entity);
				}
			}

			RotateArg rotateArg = new RotateArg();
			// The rotation uses the negated angle: an angle of 30 builds a Z rotation of -30 about
			// basePoint, and -30 is also stored as RotateAngle.
			double degree = -angle;
			Matrix rotateMatrix = Matrix.RotationZ(degree);

			rotateArg.RotateMatrix = rotateMatrix;
			rotateArg.BasePoint = basePoint;
			rotateArg.RotateAngle = degree;
			rotateArg.Entities = entities;

			foreach (DbEntity entity in entities.Values)
			{
				// 影響を受けるエンティティ
				IRotate rotate = entity as IRotate;
				if (rotate != null)
				{
					rotate.Rotate(rotateArg);
				}
			}
			
			// After each entity has rotated, members of containers are grouped by container ID,
			// and each ID that resolves to a Container rotates its members through
			// RotateContainer; IDs that don't resolve are skipped.
			Dictionary<UInt32, DbEntities> containerEntities = Container.GetContainerEntities(rotateArg.Entities);
			foreach (UInt32 containerID in containerEntities.Keys) // 衛生器具セットなどの回転・移動
			{
				Container container = this.database.FindEntity(containerID) as Container;
				if (container != null) {
					container.RotateContainer(containerEntities[containerID], rotateArg, null, false);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 外部のDWDファイル(外部参照)の不足がちな外部参照レイヤーデータに、図元からの情報を付加する
		/// </summary>
		/// <param name="updated"></param>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool UpdateExternalReferenceDatabases(ref bool updated) {
			// Delegates to the database; updated is passed by reference, so the caller sees
			// whatever the database sets, and the result is marshalled as a one-byte bool.
			var returnValue = this.database.UpdateExternalReferenceDatabases(ref updated);
			GC.KeepAlive(this);
			return returnValue;
		}
		/// <summary>
		/// 外部のDWDファイル(外部参照)の不足がちな外部参照レイヤーデータに、図元からの情報を付加する
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool UpdateExternalReferenceDatabases() {
			var returnValue = this.database.UpdateExternalReferenceDatabases();
			GC.KeepAlive(this);
			return returnValue;
		}


		/// <summary>
		/// 外部参照の区画情報更新
		/// </summary>
		protected void UpdateExternalZone() {
			// Only references whose setting is Enabled and whose Database is loaded are scanned.
			for( int devNum = 0; devNum < this.database.ExternalReferenceDatabases.Count; devNum++ ) {
				if( this.database.ExternalReferenceDatabases[devNum].SettingItem.Enabled ) { // 有効な外部参照のみ
					if( this.database.ExternalReferenceDatabases[devNum].Database != null ) {
						foreach( DbEntity entity in this.database.ExternalReferenceDatabases[devNum].Database.FindEntities() ) { // 区画一覧から
							// The exact type is compared, so subclasses of Zone or FireCompartment
							// are not renewed here.
							if( entity.GetType() == typeof( Zone ) ) {
								( (Zone)entity ).ReNewZoneData();
							
							} else if( entity.GetType() == typeof( FireCompartment ) ) { // 防火区画図要素形状データと防火区画図要素面積データIDの同期
								( (FireCompartment)entity ).ReNewFireCompartmentData();
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 外部参照のマスク情報の更新
		/// </summary>
		/// <param name="externalLayerMask">外部参照レイヤ表示状態ユーザー設定(公正保存を考慮して引数で受取る)<see cref="ExternalMask"/></param>
		/// <param name="externalGroupMask">外部参照グループ表示状態ユーザー設定(公正保存を考慮して引数で受取る)<see cref="Mask"/></param>
		protected void UpdateExternalMask( ExternalMask externalLayerMask, Mask externalGroupMask ) {
			// The group mask argument is applied before the per-reference work and the layer mask
			// argument after it; the parameterless overload passes null for both.
			SetExternalGroupMask( externalGroupMask );

			foreach(ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases) {
				// Only references flagged Loading are processed; the flag is cleared below, so a
				// later call skips them until it is set again.
				if( item.SettingItem.Loading ) {
					UInt32Counter entityCounter = GetModelEntityCountEveryLayer( item.Database );
					// converted is true for a .REB or .AREB file in any letter case; it is passed
					// to the mask routines and decides whether layer names are recorded as
					// FullName or Name.
					bool converted = ( ".REB".Equals( Path.GetExtension( item.SettingItem.FileName ).ToUpperInvariant() ) ||
									   ".AREB".Equals( Path.GetExtension( item.SettingItem.FileName ).ToUpperInvariant() ) );

					ExternalReferenceSetting.Item settingItem = item.SettingItem;
					// A new reference gets initial layer and floor masks and has Newly cleared; an
					// existing one is revised by the version it was last loaded with.
					if( settingItem.Newly ) {
						// 新規
						settingItem.Newly = false;
						InitExternalLayerMask( item, converted, entityCounter );
						InitExternalFloorMask( item, converted, entityCounter );
						
					} else {
						// 新規ではない
						UInt32 version = settingItem.LastLoadVersion;
						// Versions are compared as UInt32: below 0x01020000 the old mask is
						// converted, below 0x05000000 the pre-2017 revision runs, otherwise the
						// current revision runs.
						if( version < 0x01020000 ) {
							// 見直し前
							ConvertExternalLayerMask( item, converted );
						} else if( version < 0x05000000 ) { // Ver.2017未満
							ReviseExternalLayerMaskBefor2017( item, converted, entityCounter );
						} else {
							// 2017の追加レイヤの見直し
							ReviseExternalLayerMask( item, converted, entityCounter );
						}
						// Every existing reference also has its floor mask revised, whichever
						// layer branch ran.
						ReviseExternalFloorMask( item, converted, entityCounter );
					}
					item.SettingItem.Loading = false;
					// Stamping the running application version makes the next load of this
					// reference take the current-version branch.
					item.SettingItem.LastLoadVersion = Application.Info.Version;
					// LayerNames is rebuilt from nothing and holds only layers with at least one
					// model entity.
					item.SettingItem.LayerNames = new Dictionary<uint, string>();
					foreach (Layer layer in item.Database.Layers.LayerCollection) {
						if( entityCounter.GetCount (layer.ID) > 0) {
							if (converted) {
								UInt32 id = layer.ID;
								item.SettingItem.LayerNames[id] = layer.FullName;
							} else {
								item.SettingItem.LayerNames[layer.ID] = layer.Name;
							}
						}
					}
				}
			}
			// The layer mask argument is applied only after every loading reference has been
			// prepared, and before group masks are derived from layer masks.
			SetExternalLayerMask( externalLayerMask );

            UpdateExternalGroupMask();

			// フロアマスク更新
			UpdateExternalGroupFloorMask ();

			// RemoveNoSettings drops entries for references no longer in ExternalReferenceSetting
			// from the database, layout and viewport masks, print designs, floor masks and
			// opacities.
			this.database.ExternalLayerMask.RemoveNoSettings (this.database.ExternalReferenceSetting);
			foreach (Layout layout in this.database.Layouts.Values) {
				layout.ExternalLayerMask.RemoveNoSettings (this.database.ExternalReferenceSetting);
				layout.ExternalLayerPrintDesigns.RemoveNoSettings (this.database.ExternalReferenceSetting);
			}
			foreach (Viewport viewport in this.database.Viewports.Values) {
				viewport.ExternalLayerMask.RemoveNoSettings (this.database.ExternalReferenceSetting);
				viewport.ExternalLayerPrintDesigns.RemoveNoSettings (this.database.ExternalReferenceSetting);
				viewport.ExternalFloorMask.RemoveNoSettings (this.database.ExternalReferenceSetting);
			}

			this.database.ExternalLayerOpacities.RemoveNoSettings (this.database.ExternalReferenceSetting);
		}

		/// <summary>
		/// 外部参照のマスク情報の更新
		/// 引数なしの場合は、保存データからの復帰(公正保存データなし)
		/// </summary>
		protected void UpdateExternalMask() {
			UpdateExternalMask( null, null );
		}

        /// <summary>
        /// 外部参照のグループマスクをレイヤマスクから求める 内部からのみ呼ばれる
        /// </summary>
        protected void UpdateExternalGroupMask()
        {
            // Maps each enabled reference's setting ID to its layers holding at least one model
            // entity; empty layers never narrow a group mask.
            UInt32CollectionDictionary layerIDs = new UInt32CollectionDictionary();
            UInt32Collection collection = null;
			foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                if (item.SettingItem.Enabled)
                {
                    UInt32Counter entityCounter = GetModelEntityCountEveryLayer(item.Database);
                    foreach (Layer layer in item.Database.Layers.LayerCollection)
                    {
                        if (entityCounter.GetCount(layer.ID) >= 1)
                        {
                            layerIDs.Add(item.SettingItem.ID, layer.ID);
                        }
                    }
                }
            }

            List<uint> groupIDs = this.database.ExternalReferenceSetting.GetExternalGroupIDs(); // 外部参照ID
            // Group ID 0 is processed alongside the IDs returned by GetExternalGroupIDs.
            groupIDs.Add(0);

            // 外部参照IDごと(外部参照ファイル名ごと)
            foreach ( UInt32 groupID in groupIDs ) {

                // 外部参照IDの参照ID全取得
                List<UInt32> ids = this.database.ExternalReferenceSetting.GetExternalIDs(groupID);
                // value starts as All and is ANDed with each populated layer's mask byte; Contains
                // is ORed in once a reference contributes layers. With layer masks 0x03 and 0x01
                // the result is 0x01 plus Contains; once only Contains remains no later AND can
                // add bits, so the loop stops.
                Mask.Flags value = Mask.Flags.All;

                foreach ( UInt32 id in ids ) {

                    if (layerIDs.TryGetValue(id, out collection) && collection.Count != 0) {

                        var mask = this.database.ExternalLayerMask.GetMask(id);
                        foreach ( UInt32 layerID in collection ) {
                            value &= (Mask.Flags)( ((byte)mask[layerID]) & ((byte)value) );
                        }
                        value |= (Mask.Flags)Mask.Flags.Contains; // 更新ビットを付ける
                        if( value == (Mask.Flags)Mask.Flags.Contains ) {
                            break;
                        }
                    }
                }

                // The group mask is written, with Contains removed, only when bit 0x80 of value is
                // set; otherwise the database's existing entry is kept.
                if( ((byte)value & (byte)0x80) != 0 ) {
                    this.database.ExternalGroupMask[groupID] = value & ~Mask.Flags.Contains;
                }

                // レイアウトごとのマスク
                foreach (var layout in this.database.Layouts.Values)
                {
                    value = Mask.Flags.All;
                    foreach (UInt32 id in ids)
                    {
                        if (layerIDs.TryGetValue(id, out collection) && collection.Count != 0)
                        {
                            var mask = layout.ExternalLayerMask.GetMask(id);
                            foreach (UInt32 layerID in collection)
                            {
                                value &= (Mask.Flags)( ((byte)mask[layerID]) & ((byte)value) );
                            }
                            value |= Mask.Flags.Contains;
                            if (value == Mask.Flags.Contains)
                            {
                                break;
                            }
                        }
                    }
                    // A computed layout value replaces the layout's group mask and narrows the
                    // database's; otherwise the database's entry is ANDed with the layout's
                    // existing one, so the database ends as the intersection.
                    if( ((byte)value & 0x80) != 0 ) {
                        layout.ExternalGroupMask[groupID] = value & ~Mask.Flags.Contains;

                        this.database.ExternalGroupMask[groupID] &= value & ~Mask.Flags.Contains;

                    } else {
                        this.database.ExternalGroupMask[groupID] &= layout.ExternalGroupMask[groupID];
                    }

                }

                // ビューポートごとのマスク
                foreach (var viewport in this.database.Viewports.Values)
                {
                    value = Mask.Flags.All;
                    foreach (UInt32 id in ids)
                    {
                        if (layerIDs.TryGetValue(id, out collection) && collection.Count != 0)
                        {
                            var mask = viewport.ExternalLayerMask.GetMask(id);
                            foreach (UInt32 layerID in collection)
                            {
                                value &= (Mask.Flags)( ((byte)mask[layerID]) & ((byte)value) );
                            }
                            value |= Mask.Flags.Contains;
                            if (value == Mask.Flags.Contains)
                            {
                                break;
                            }
                        }
                    }
                    // Viewports follow the same rule and also narrow the group mask of the layout
                    // they sit on.
                    if( ((byte)value & 0x80) != 0 ) {

                        viewport.ExternalGroupMask[groupID] = value & ~Mask.Flags.Contains;
                        // あるビューポートの外部参照ファイルレイヤマスクは、同じレイアウト上は共通にしている
                        viewport.Layout.ExternalGroupMask[groupID] &= value & ~Mask.Flags.Contains;
                        this.database.ExternalGroupMask[groupID] &= value & ~Mask.Flags.Contains;

                    } else {

                        viewport.Layout.ExternalGroupMask[groupID] &= viewport.ExternalGroupMask[groupID];

                        this.database.ExternalGroupMask[groupID] = (Mask.Flags)(byte)( (byte)this.database.ExternalGroupMask[groupID] & (byte)viewport.ExternalGroupMask[groupID] );
                    }
                }
            }
            //レイヤーマスク コピー保存アクションテーブル
            Type maskType = typeof ( ValleLia.Entities.Drawing.LayerMask );
            // After the masks change, the LayerMask entity, every layout and every viewport are
            // registered through AddSaveTemporaryID.
            DbEntity temp = this.database.FindEntity ( maskType );
            if (temp != null)
            {
                this.database.AddSaveTemporaryID(temp.ID);
            }
            foreach (Layout objLayout in this.database.Layouts.Values)
            {
                this.database.AddSaveTemporaryID(objLayout.ID);
            }
            foreach (Viewport objViewport in this.database.Viewports.Values)
            {

                this.database.AddSaveTemporaryID(objViewport.ID);
            }
        } // CLOSE: protected void UpdateExternalGroupMask()

        /// <summary>
        /// 外部参照のフロアマスクをフロアレベルマスクから求める
        /// </summary>
        protected void UpdateExternalGroupFloorMask()
        {
            // Unlike the group mask pass, no group 0 is added here.
            List<uint> groupIDs = this.database.ExternalReferenceSetting.GetExternalGroupIDs();

            //モデルまたはビューポートの目的のレイヤーを独自に特定する
            UInt32CollectionDictionary layerIDs = new UInt32CollectionDictionary();
            foreach (ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
            {
                if (item.SettingItem.Enabled)
                {
                    UInt32Counter entityCounter = GetModelEntityCountEveryLayer(item.Database);
                    foreach (Layer layer in item.Database.Layers.LayerCollection)
                    {
                        if (entityCounter.GetCount(layer.ID) >= 1)
                        {
                            layerIDs.Add(item.SettingItem.ID, layer.ID);
                        }
                    }
                }
            }


            foreach (UInt32 groupID in groupIDs)
            {
                List<UInt32> ids = this.database.ExternalReferenceSetting.GetExternalIDs(groupID);
                UInt32Collection collection = null;

                foreach (Viewport viewport in this.database.Viewports.Values)
                {
                    foreach (FloorHeightSetting.FloorData floorData in this.database.FloorHeightSetting)
                    {
                        string floorLabel = floorData.Name;
                        
                        // Within a group, a floor counts as displayed if IsDisplay is true for any
                        // populated layer of any reference; the first displayed layer ends the
                        // scan.
                        bool useDisplay = false;
                        bool changeUse = false;

                        foreach (UInt32 id in ids)
                        {
                            if (layerIDs.TryGetValue(id, out collection) && collection.Count != 0)
                            {
                                FloorMask floorMask = viewport.ExternalFloorMask.GetMask(id);
                                foreach (UInt32 layerID in collection)
                                {
                                    useDisplay |= floorMask.IsDisplay(layerID, floorLabel);
                                }
                                changeUse = true;
                                if (useDisplay)
                                {
                                    break;
                                }
                            }
                        }

                        // When no reference in the group has populated layers, the viewport's
                        // existing group floor setting for that floor is left unchanged.
                        if (!changeUse)
                        {
                            continue;
                        }

                        viewport.ExternalGroupFloorMask.SetDisplay(groupID, floorLabel, useDisplay);
                    }
                }
            }

            // Every viewport is registered through AddSaveTemporaryID, whether or not its floor
            // mask changed.
            foreach (Viewport viewport in this.database.Viewports.Values) {
                this.database.AddSaveTemporaryID( viewport.ID );
            }
		}
	}
}
