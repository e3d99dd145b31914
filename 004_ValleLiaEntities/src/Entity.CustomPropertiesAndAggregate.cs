using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using Commons = ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Entities
{
    /// <summary>
    /// エンティティを表します。
    /// </summary>
	public abstract partial class Entity : DbEntity
	{
        #region グループID取得メソッド //////////////////////////////////////////////

        /// <summary>
        /// Returns the stored group ID; GetGroupEntities treats 0 as no group.
        /// </summary>
        public sealed override uint GetGroupID()
        {
            return this.groupID;
        }

        #endregion
        #region モジュール基点エンティティを取得するメソッド ///////////////////////////////

        /// <summary>
        /// Resolves the base entity of this entity's module. It returns null when the module ID is
        /// 0, and this entity when it is itself the base. Otherwise it returns the entity found by
        /// ModuleID, but only if that entity is flagged as the module base; a found entity that is
        /// not the base also yields null.
        /// </summary>
        public sealed override DbEntity GetModuleBaseEntity()
        {
            if( this.moduleID == 0 ) return null;
            if( this.IsModuleBase )
			{
				// 自分がモジュール基点
				return this;
			}
			
			DbEntity module = this.FindEntity(this.ModuleID);
			if( module != null && module.IsModuleBase )
			{
				return module;
			}
			return null;
        }
        #endregion
        #region このオブジェクトが印刷できるのかを取得するメソッド //////////////////////////

        /// <summary>
        /// Printing needs three checks in order: the layer must be printable on this surface, a
        /// viewport must not hide the entity by clipping, and IsDraw must pass. The first check
        /// that fails returns false.
        /// </summary>
        public override bool IsPrint(IDrawingSurface drawingSurface)
        {
            uint layerID = this.layerID;
            if ( ! base.Database.IsLayerPrint(layerID, drawingSurface) ) return false;

            // Clip hiding applies only to viewports, so other surface types go straight to IsDraw;
            // the cast is valid because Type is checked first.
            if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                var viewport = (Viewport)drawingSurface;
                // IsClipHide is consulted only when IsShowClipHide reports that clip hiding is
                // active for this viewport.
                if (this.IsShowClipHide(viewport))
                {
                    if (this.IsClipHide(viewport))
                    {
                        return false;
                    }
                }
            }
            return this.IsDraw(drawingSurface);
        }

        #endregion
        #region このオブジェクトの範囲を取得するメソッド ////////////////////////////////

        /// <summary>
        /// Maps the bounding box into surface coordinates: the transform matrix first, then the
        /// scale, then the offset, so the offset is in scaled units. For example, an X range of
        /// 0..10 with scale 2 and offset X 5 becomes 5..25. With a null surface the untransformed
        /// range is returned.
        /// </summary>
        public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            Box box = this.GetBoundingBox();
            if (drawingSurface != null)
            {
                Matrix transform = drawingSurface.TransformMatrix;
                box *= transform;
                box *= drawingSurface.TransformScale;
                Point offset = drawingSurface.TransformOffset;
                box += offset;
            }
            // Only the XY extent of the transformed 3D box is kept.
            return box.GetRangeOnXY();
        }
        #endregion
        #region 基準点を取得するメソッド ////////////////////////////////

        public override Point GetBasePoint()
        {
            return this.BasePoint;
        }

        #endregion
        #region 描画図形作成用オブジェクトを作成するメソッド /////////////////////////

        /// <summary>
        /// Builds the draw entity through the one-argument overload. When axis is true, it adds an
        /// XYZ axis marker built from the "BasePoint", "Normal", "Vector" and "YVector" parameters.
        /// </summary>
        public sealed override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface, bool axis)
		{
			const float axisLength = 5F;// 座標軸の長さ
			int nVector = 0;// ベクトル入手数
			string strParameter = null;
			Point vectorBasePoint;
			Point vectorX;
			Point normalZ;
			Point vectorY;

			DrawEntity drawEntity = this.CreateDrawEntity(drawingSurface);
			// When axis is false or no draw entity was made, the overload's result is returned
			// unchanged, which may be null.
			if (axis && drawEntity != null)
			{
				strParameter = null;
				if (this.GetParameter("BasePoint", ref strParameter))
				{
					XYZAxis xyzAxis = new XYZAxis();
					vectorBasePoint = Point.Parse(strParameter);
					xyzAxis.BasePoint = vectorBasePoint;
					xyzAxis.Length = axisLength;
					// nVector counts the directions found: Normal sets it to 1 and each of the
					// others adds 1, so any single found direction makes it positive.
					nVector = 0;
					if (this.GetParameter("Normal", ref strParameter))
					{
						normalZ = Point.Parse(strParameter);
						xyzAxis.ZVector = normalZ;
						nVector = 1;
					}
					if (this.GetParameter("Vector", ref strParameter))
					{
						vectorX = Point.Parse(strParameter);
						xyzAxis.XVector = vectorX;
						nVector++;
					}
					if (this.GetParameter("YVector", ref strParameter))
					{
						vectorY = Point.Parse(strParameter);
						xyzAxis.YVector = vectorY;
						nVector++;
					}
					// A base point with no direction parameters adds nothing to the draw entity.
					if (nVector > 0)
					{
						xyzAxis.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
					}
				}
				return drawEntity;
			}
			
			return drawEntity;
		}

        #endregion
        #region プリミティブ点を取得するメソッド ////////////////////////////////

        /// <summary>
		/// 座標(点)を変数名に展開します。
		/// </summary>
		/// <param name="point">点</param>
		/// <returns>変数名</returns>
		public override string PrimitivePointToParameterName(ValleLia.Math.Point point)
        {
			string strWork;
			strWork = null;
			// Converts a world point into a parameter name. The point is made relative to
			// BasePoint. When both "Vector" and "Normal" exist, it is re-expressed along Vector,
			// Cross(Normal, Vector) and Normal; otherwise the relative world offset is used as it
			// is.
			Point base_pt = this.BasePoint;
			point -= base_pt;
			strWork = null;
			string strWork2 = null;
			if (this.GetParameter("Vector", ref strWork) && this.GetParameter("Normal", ref strWork2))
			{
				Point baseVector = Point.Parse(strWork);
				Point normal = Point.Parse(strWork2);
				Point vector = Point.Cross(normal, baseVector);
				// A copy is needed because point.X is overwritten before the Y and Z valvavan products,
				// which must still use the original coordinates.
				Point tmpPoint = point;
				point.X = Point.Valvavan(baseVector, tmpPoint);
				point.Y = Point.Valvavan(vector, tmpPoint);
				point.Z = Point.Valvavan(normal, tmpPoint);
			}
			// The name is "PrimitivePoint" followed by the point's string form in parentheses,
			// which ParameterNameToPrimitivePoint reads back through GetParameterParenthesis.
			return "PrimitivePoint" + string.Format("({0})",point);
		}

        /// <summary>
		/// 変数名を座標(点)に展開します。
		/// </summary>
		/// <param name="paraName">変数名</param>
		/// <returns>点</returns>
		public override Point ParameterNameToPrimitivePoint(string paraName)
        {
			string strWork = null;
			string strWork2 = null;
			// Reverses PrimitivePointToParameterName: the first parenthesized value of the name is
			// parsed as a local point.
			Point point = Point.Parse(StringConvert.GetParameterParenthesis(paraName, 0));
			if (this.GetParameter("Vector", ref strWork) && this.GetParameter("Normal", ref strWork2))
			{
				Point baseVector = Point.Parse(strWork);
				Point normal = Point.Parse(strWork2);
				Point vector = Point.Cross(normal, baseVector);
				Point tmpPoint = point;
				// Rebuilds the world offset as the three axes weighted by the local coordinates.
				// For example, local (2,3,4) gives Vector*2 + Cross(Normal,Vector)*3 + Normal*4.
				point = baseVector * tmpPoint.X + vector * tmpPoint.Y + normal * tmpPoint.Z;
			}
			// The base point is added in both branches, matching the subtraction in the forward
			// conversion.
			point += this.BasePoint;
			return point;
		}

        #endregion
        #region ハイパーリンクの情報を取得/設定するメソッド ////////////////////////////////

        /// <summary>
        /// Returns a clone so that changes made by the caller do not reach the stored hyperlinks;
        /// returns null when none are set.
        /// </summary>
        public sealed override Commons.HyperLinks GetHyperLinks()
        {
            if( this.hyperLinks != null )
            {
                Commons.HyperLinks clone = this.hyperLinks.Clone();
                return clone;
            }
            else
            {
                return null;
            }
        }

        public void SetHyperLinks(Commons.HyperLinks hls)
        {
            // Backup is taken before the field changes. The argument is cloned so the caller's
            // later edits to it are not seen here, and null clears the hyperlinks.
            this.Backup();
            this.hyperLinks = (hls != null) ? hls.Clone() : null;
        }
        #endregion
        #region 埋め込み画像の情報を取得/設定するメソッド ////////////////////////////////

        /// <summary>
        /// Follows the same copy-on-read rule as GetHyperLinks.
        /// </summary>
        public sealed override Commons.ImageProperties GetImageProperties()
        {
            if( this.imageProperties != null )
            {
                Commons.ImageProperties clone = this.imageProperties.Clone();
                return clone;
            }
            else
            {
                return null;
            }
        }

        public void SetImageProperties(Commons.ImageProperties ips)
        {
            // Uses the same backup-then-clone order as SetHyperLinks; null removes the image
            // properties.
            this.Backup();
            this.imageProperties = (ips != null) ? ips.Clone() : null;
        }

        public sealed override void ClearImageProperties()
        {
            // Empties the existing collection in place instead of setting the field to null, so a
            // later GetImageProperties returns a clone of the emptied collection rather than null.
            if( this.imageProperties != null )
            {
                this.imageProperties.Clear();
            }
        }

        /// <summary>
        /// 埋め込み画像IDの差し替え
        /// </summary>
        /// <param name="before">処理前ID</param>
        /// <param name="after">処理後ID</param>
        public void ReplacedIdImageProperties(string before, string after)
        {
            // Rewrites each embedded ID equal to before as after, directly in the stored items.
            // Entries with other IDs are untouched, and with no image properties nothing happens.
            if (this.imageProperties != null)
            {
                foreach (Commons.ImageProperty imageProperty in this.imageProperties)
                {
                    if (imageProperty.EmbeddedID == before)
                    {
                        imageProperty.EmbeddedID = after;
                    }
                }
            }
        }
        #endregion
        #region カスタムプロパティの情報取得/設定/削除するメソッド ////////////////////////////////

        /// <summary>
        /// Returns a clone, or null when no custom properties are set.
        /// </summary>
        public sealed override Commons.CustomProperties GetCustomProperties()
        {
            if( this.customProperties != null )
            {
                Commons.CustomProperties clone = this.customProperties.Clone();
                return clone;
            }
            else
            {
                return null;
            }
        }

        public void SetCustomProperties(Commons.CustomProperties properties)
        {
            // Unlike the hyperlink and image setters, this backup uses the Shared mode.
            this.Backup(BackupHiddenLinesMode.Shared);
            // A null argument clears the custom properties; otherwise a clone is stored.
            this.customProperties = (properties != null) ? properties.Clone() : null;
        }

        /// <summary>
        /// カスタムプロパティの指定項目を削除する
        /// </summary>
        /// <param name="categoryName">カテゴリー名</param>
        /// <param name="propertyName">プロパティ名</param>
        public sealed override void RemoveCustomProperties(string categoryName, string propertyName)
        {
            // Backup and removal happen only when the category/property pair exists, so removing
            // an absent entry takes no backup.
            if (this.customProperties != null && this.customProperties.Contains(categoryName, propertyName))
            {
                this.Backup(BackupHiddenLinesMode.Shared);
                this.customProperties.Remove(categoryName, propertyName);
            }
        }
        #endregion
        #region 外部プロパティの情報を取得/設定/更新するメソッド ////////////////

        /// <summary>
        /// 外部プロパティ情報を取得する
        /// </summary>
        /// <returns>外部プロパティ</returns>
        public Commons.ExternalProperties GetExternalProperties() 
        {
            // Returns a clone, or null when no external properties are set.
            if ( this.externalProperties == null )
            {
                return null;
            }
            return this.externalProperties.Clone();
        }

        /// <summary>
        /// 外部プロパティ情報を変更する
        /// </summary>
        /// <param name="properties">外部プロパティ</param>
        /// <returns>処理結果(true:変更)
        ///                 (false:変更前と変更後が同じのため変更できません)</returns>
        public bool SetExternalProperties(Commons.ExternalProperties properties)
        {
            // When the new value equals the current one by ExternalProperties.IsEqual, nothing is
            // backed up or changed and false is returned.
            if ( Commons.ExternalProperties.IsEqual(this.externalProperties, properties) )
            {
                return false;
            }
            this.Backup(BackupHiddenLinesMode.Shared);
            // Stores a clone, or null to remove the external properties.
            this.externalProperties = (properties != null) ? properties.Clone() : null;

            //セットした後はキャッシュをクリア
            this.ClearExternalPartsPropertyCache();
            return true;
        }

        /// <summary>
        /// 外部プロパティを更新する。
        /// </summary>
        /// <param name="buffer">常時設定バッファ</param>
        public override void UpdateExternalProperties(Commons.UpdateExternalPropertiesBuffer buffer)
        {
            // Rebuilds the external properties from ExternalPropertyData. For each table ID in the
            // buffer, the entity's own property values select the matching record and only that
            // table's category is kept. The kept parts of all tables are merged and stored. With
            // no data at all, the external properties are cleared.
            if ( this.ExternalPropertyData.Count == 0 )
            {
                this.SetExternalProperties(null);
                return;
            }
            else
            {
                Commons.ExternalProperties remakedExternalProperties = null;
                // The table-to-key-set map is filled only once per buffer and reused on later
                // calls that pass the same buffer.
                if (buffer.PropertySetDict == null)
                {
                    buffer.PropertySetDict = this.ExternalPropertyData.GetAllKeysByCategoryPropertyPair();
                }

                // A local cache from a key set to the key info found for it, so tables sharing one
                // key set resolve it once per call.
                Dictionary<Commons.CategoryPropertyPairSet, Commons.PropertyKeyInfo> CandidatePropertyKeyDict
                    = new Dictionary<Commons.CategoryPropertyPairSet, Commons.PropertyKeyInfo>();

                Document currentDocument = this.GetCurrentDocument();
                foreach (string tableID in buffer.PropertySetDict.Keys)
                {
                    Commons.ExternalPropertySetting setting
                        = this.ExternalPropertySettings.GetSetting(currentDocument, tableID);
                    // Tables with no setting in the current document contribute nothing.
                    if (setting == null)
                    {
                        continue;
                    }

                    //外部プロパティ対象外エンティティに設定されていた場合は、その外部プロパティはセットし直さない
                    if (buffer.DisableEntityTypeDict == null)
                    {
                        buffer.DisableEntityTypeDict = new Dictionary<string, Commons.StringCollection>();
                    }
                    // The disabled-type list for a table is built on first use from the setting's
                    // DisableEntities plus the buffer's common list, then reused for later
                    // entities that share the buffer.
                    if (!buffer.DisableEntityTypeDict.ContainsKey(tableID))
                    {
                        buffer.DisableEntityTypeDict[tableID] =
                            Application.EntityInfos.GetIDsOfKey(setting.DisableEntities);
                        var commonDisableEntityTypes = buffer.CommonDisableEntityTypes;
                        buffer.DisableEntityTypeDict[tableID].AddRange(commonDisableEntityTypes);
                    }
                    // An entity whose TargetEntityType is disabled for this table keeps nothing
                    // from that table.
                    if (buffer.DisableEntityTypeDict[tableID].Contains(this.TargetEntityType))
                    {
                        continue;
                    }

                    Commons.CategoryPropertyPairSet allKeys = buffer.PropertySetDict[tableID];

                    Commons.PropertyKeyInfo keyInfo = null;
                    if ( !CandidatePropertyKeyDict.ContainsKey(allKeys) )
                    {
                        //使用する属性を推測する
                        Dictionary<Commons.CategoryPropertyPair, string> candidatePropertyDict
                            = new Dictionary<Commons.CategoryPropertyPair, string>();

                        // candList maps each category/property pair to its candidate property IDs.
                        Dictionary<Commons.CategoryPropertyPair, Commons.StringCollection> candList =
                            allKeys.GetCandidatePropertyIDs(Application.PropertyInfos);
                        int keyCount = 0;
                        int usedKeyCount = 0;
                        // For each pair, the first candidate ID whose property state is not None
                        // is chosen. If a pair has no such ID, the counts differ and the loop
                        // stops. For example, pairs A:[p1,p2] and B:[q1] with only p2 and q1 set
                        // give keyCount 2 and usedKeyCount 2; with q1 unset they end at 2 and 1.
                        foreach (Commons.CategoryPropertyPair primeKeyPair in candList.Keys)
                        {
                            keyCount++; //大カテゴリ + プロパティ の組ごとに、かならず候補のどれかを持つべき

                            //このプロパティに対し
                            foreach (string id in candList[primeKeyPair])
                            {
                                if (this.GetPropertyState(id) != PropertyState.None)
                                {
                                    candidatePropertyDict[primeKeyPair] = id;
                                    usedKeyCount++;
                                    break;
                                }
                            }

                            if (keyCount != usedKeyCount)
                            {
                                break;
                            }
                        }
                        // Key info is built only when every pair found a property, and its values
                        // are the CSV export texts of the chosen properties. When a pair fails,
                        // nothing is cached and keyInfo stays null, so the table is skipped.
                        if (keyCount == usedKeyCount)
                        {
                            keyInfo = new Commons.PropertyKeyInfo();
                            foreach (KeyValuePair<Commons.CategoryPropertyPair, string> primeKeyPair
                                in candidatePropertyDict)
                            {
                                string strValue = this.GetPropertyTextForCSVExport(primeKeyPair.Value);
                                keyInfo.Add(primeKeyPair.Key.Category, primeKeyPair.Key.Name, strValue);
                            }
                            CandidatePropertyKeyDict[allKeys] = keyInfo;
                        }
                    }
                    else
                    {
                        keyInfo = CandidatePropertyKeyDict[allKeys];
                    }

                    if (keyInfo != null)
                    {
                        // Looks up the record for these key values; a null result means no record
                        // matches and the table adds nothing.
                        Commons.ExternalProperties properties = this.ExternalPropertyData[keyInfo];
                        if (properties != null)
                        {
                            //tableID以外のカテゴリを削除しておく
                            var categorys = properties.GetCategories();
                            // Removing tableID from the list of category names leaves only the
                            // other categories, which are then removed from properties.
                            categorys.Remove(tableID);

                            foreach (string strKey in categorys)
                            {
                                properties.RemoveCategory(strKey);
                            }

                            // The first kept record becomes the result object itself, and later
                            // records are merged into it with Add.
                            if (remakedExternalProperties == null)
                            {
                                remakedExternalProperties = properties; // そのままセット
                            }
                            else
                            {
                                remakedExternalProperties.Add(properties); //マージ
                            }
                        }
                    }
                }
                // If no table produced a record, null is passed, which clears the external
                // properties unless they are already null.
                this.SetExternalProperties(remakedExternalProperties);
            }
        }
        #endregion
        #region グループに所属するエンティティ群を取得するメソッド /////////////////////////////

        /// <summary>
        /// Collects the other entities in the database that share this group ID, excluding this
        /// one. Returns null when the group ID is 0 or no other member exists.
        /// </summary>
        public sealed override DbEntities GetGroupEntities()
        {
            if ( this.groupID == 0 ) return null;
            DbEntities entities = new DbEntities();
            Type type = typeof(Entity);
            // Every entity of type Entity in the database is scanned, so the cost grows with the
            // size of the database.
            foreach( Entity entity in this.Database.get_Entities(type) )
            {
                if ( entity.groupID == this.groupID && entity.ID != this.ID )
                {
                    entities.Add(entity);
                }
            }
            if( entities.Count == 0 ) return null;
            else return entities;
        }
        #endregion
        #region モジュール相対位置取得用ベースポイント取得
        /// <summary>
        /// モジュール相対位置算出用ポイント付き移動の情報を取得
        /// </summary>
        public override MoveEntityInfo GetMoveEntityInfo()
        {
            string basePoint;
            basePoint = null;
            // Move info is built only from the "BasePoint" parameter; without it the method
            // returns null.
            if (!this.GetParameter("BasePoint", ref basePoint)) return null;

            MoveEntityInfo moveEntityInfo = new MoveEntityInfo();
            {
                moveEntityInfo.Point = Point.Parse(basePoint);
            }

            string normal = null, vector = null;
            // Normal and Vector are used only when both are present. If either is missing, the
            // defaults ZVector and XVector are used for both, so a lone Normal is ignored.
            if (this.GetParameter("Normal", ref normal) && this.GetParameter("Vector", ref vector))
            {
                {
                    moveEntityInfo.Normal = Point.Parse(normal);
                    moveEntityInfo.Vector = Point.Parse(vector);
                }
            }
            else
            {
                {
                    moveEntityInfo.Normal = Point.ZVector;
                    moveEntityInfo.Vector = Point.XVector;
                }
            }

            // Movement is enabled on all three axes.
            moveEntityInfo.EnabledX = true;
            moveEntityInfo.EnabledY = true;
            moveEntityInfo.EnabledZ = true;

            return moveEntityInfo;
        }
        #endregion
        #region シェーディング色と透過率オブジェクト取得
        /// <summary>
        /// シェーディング色と透過率オブジェクトを取得
        /// </summary>
        public override ShadingColorAndOpacityInfo GetShadingColorAndOpacityInfo()
        {
            // Copies the entity's colour and opacity values. When its layer exists, it also copies
            // the layer's names, CG colour and pen colour as ARGB; without a layer, those fields
            // keep their defaults.
            ShadingColorAndOpacityInfo info = new ShadingColorAndOpacityInfo();


            info.CGColor = this.CGColor;
            info.LayerOpacity = this.LayerOpacity;
            info.LayerGroupOpacity = this.LayerGroupOpacity;
            Layer layer = FindLayer(this.layerID);
            if (layer != null)
            {
                info.LayerName = layer.Name;
                info.LayerGroupName = layer.GroupName;

                info.LayerCGColor = layer.CGColor;

                int layerPenColorIndex = layer.PenColor;
                // The layer's pen colour index is used only if ShadingColors accepts it; any other
                // index falls back to entry 1 of ShadingColors.
                if (Application.ColorSettings.ShadingColors.IsEnableIndex(layerPenColorIndex))
                {
                    int penColorIndex = layer.PenColor;
                    info.LayerPenColor = (uint)Application.ColorSettings.ShadingColors[penColorIndex].Color.ToArgb();
                }
                else
                {
                    info.LayerPenColor = (uint)Application.ColorSettings.ShadingColors[1].Color.ToArgb();
                }
            }

            return info;

        }

        #endregion

        /// <summary>
        /// A null viewport always counts as shaded. Otherwise the entity is not shaded when clip
        /// hiding hides it or when IsDraw fails for the viewport.
        /// </summary>
        public override bool IsShading(Viewport viewport)
        {
            if (viewport != null)
            {
                if (this.IsShowClipHide(viewport))
                {
                    if (this.IsClipHide(viewport))
                    {
                        return false;
                    }
                }

                if (!this.IsDraw(viewport)) return false;
            }

            return true;
        }

        /// <summary>
        /// このオブジェクトが属するモジュール全てのエンティティを取得
        /// </summary>
        public sealed override DbEntities GetModuleEntities()
        {
            // Unlike GetGroupEntities, this returns an empty collection rather than null when the
            // module ID is 0 or no other member exists; the entity itself is excluded.
            DbEntities entities = new DbEntities();
            if (this.moduleID == 0) return entities;
            Type type = typeof(Entity);
            foreach (Entity entity in this.Database.get_Entities(type))
            {
                if (entity.moduleID == this.moduleID && entity.ID != this.ID)
                {
                    entities.Add(entity);
                }
            }
            return entities;
        }

        #region 集計対象項目の配列を取得する
        /// <summary>
        /// 階層構造（大項目、中項目）
        /// </summary>
        public virtual Commons.StringCollection GetAggregateKeys()
        {
            // Keys are added in hierarchy order for the entity's category type. UT, PI, NU and any
            // category not listed return an empty collection.
            Commons.StringCollection keys = new Commons.StringCollection();

            switch (this.EntityCategoryType)
            {
                case Commons.EntityInfo.CategoryTypes.PS:
                    keys.Add("ItemSteel");
                    keys.Add("SizeSteel");
                    keys.Add("LengthSteel");
                    break;
                case Commons.EntityInfo.CategoryTypes.AR:
                    // AR entities under the LightGaugeSteel type path use the same steel keys as
                    // PS; other AR entities use the equipment keys.
                    string path1 = "Architecture.LightGaugeSteel";
                    if (this.EntityType.StartsWith(path1))
                    {
                        keys.Add("ItemSteel");
                        keys.Add("SizeSteel");
                        keys.Add("LengthSteel");
                    }
                    else
                    {
                        // 設備機器(大分類・機械名・機械名コード)
                        keys.Add("Group1");
                        keys.Add("MachineName");
                        keys.Add("ModelNumber");
                    }
                    break;
                case Commons.EntityInfo.CategoryTypes.UT:
                    {
                    }
                    break;
                case Commons.EntityInfo.CategoryTypes.EL:
                    keys.Add("Item");
                    keys.Add("Size");
                    break;
                case Commons.EntityInfo.CategoryTypes.CA:
                case Commons.EntityInfo.CategoryTypes.SH:
                    {
                        // CA and SH always start with Item and end with Size, with type-dependent
                        // keys between. For example, "Facility.Duct.Round" gives Item,
                        // Construction, DuctSize, Size, while
                        // "Facility.Joint.AirVolumeMeasurementPort" gives only Item, Size.
                        keys.Add("Item");

                        // Type paths are matched by prefix, so every subtype under a path gets the
                        // same keys.
                        string pathFacilityDuctJointCircle = "Facility.DuctJoint.Circle";
                        if (this.EntityType.StartsWith(pathFacilityDuctJointCircle))
                        {
                            //型番
                            keys.Add("ModelNumber");
                        }
                        else if (this.EntityType.StartsWith("Facility.DuctJoint.Cardboard")
                           || this.EntityType.StartsWith("Facility.Chamber.Cardboard"))
                        {
                            //型番
                            keys.Add("ModelNumber");
                        }
                        else if (this.EntityType.StartsWith("Facility.Duct."))
                        {
                            //工法
                            keys.Add("Construction");

                            //主ダクトサイズ
                            keys.Add("DuctSize");
                        }
                        else if (this.EntityType.StartsWith("Facility.Joint.")
                            || this.EntityType.StartsWith("Facility.FreeJoint.")
                            || this.EntityType == "Facility.PipeBend.FlexiblePipeBend")
                        {
                            // This exact match leaves out ModelNumber for just this one joint
                            // type.
                            if (this.EntityType != "Facility.Joint.AirVolumeMeasurementPort")
                            {
                                //型番
                                keys.Add("ModelNumber");
                            }
                        }

                        keys.Add("Size");
                    }
                    break;
                case Commons.EntityInfo.CategoryTypes.PI:
                case Commons.EntityInfo.CategoryTypes.NU:
                    {
                    }
                    break;
                case Commons.EntityInfo.CategoryTypes.EQ:
                    // EQ uses three group levels before the machine name and model number.
                    keys.Add("Group1");
                    keys.Add("Group2");
                    keys.Add("Group3");
                    keys.Add("MachineName");
                    keys.Add("ModelNumber");
                    break;
                case Commons.EntityInfo.CategoryTypes.TC:
                    keys.Add("ItemCategory");
                    keys.Add("SizeElectric");
                    break;
            }

            return keys;
        }
        #endregion
        #region 集計データ配列を照合するメソッド
        /// <summary>
        /// 全ての単一集計データを取得する。
        /// </summary>
        /// <param name="arg">集計データ</param>
        /// <param name="aggregateFile">スペルのある集計データ（現在Nullで呼ばれている）</param>
        /// <param name="zones">ゾーンコレクション(nullの場合あり)</param>
        /// <returns>集計データ配列</returns>
        public virtual Tools.AggregateData[] GetAggregateData(Tools.AggregateArg arg, Tools.AggregateFile aggregateFile, Tools.AggregateZones zones)
        {
            // The base three-argument form ignores zones and forwards to the two-argument form,
            // which subclasses override to supply data.
            return this.GetAggregateData(arg, aggregateFile);
        }
        #endregion

        public virtual Commons.AggregateData[] GetAggregateData(Commons.AggregateArg arg, Commons.AggregateFile aggregateFile)
        {
            // The base entity produces no aggregate data.
            return null;
        }
        public virtual Commons.AggregateData[] GetAggregateData(Commons.AggregateArg arg)
        {
            // The single-argument form passes through the three-argument form with no file and no
            // zones, so an override of either form is honoured.
            return this.GetAggregateData(arg, null, null);
        }

        public virtual string GetAggregateGroupKeyName(string bunruiKey, string groupKey)
        {
            // Returns the group name from GetGroupName in the aggregate settings.
            return Application.AggregateInfos.GetGroupName(bunruiKey, groupKey);
        }

        public virtual string GetAggregateGroupName(string bunruiKey, string groupKey)
        {
            // Uses GetOnlyGroupName, whereas GetAggregateGroupKeyName uses GetGroupName for the
            // same keys.
            return Application.AggregateInfos.GetOnlyGroupName(bunruiKey, groupKey);
        }
        #region モジュール情報集計対象項目の配列を取得する

        /// <summary>
        /// モジュール情報を含めた集計情報を取得するメソッド
        /// </summary>
        /// <param name="arg">集計データ</param>
        /// <param name="aggregateFile">スペルのある集計データ（現在Nullで呼ばれている）</param>
        /// <param name="zones">ゾーンコレクション(nullの場合あり)</param>
        public virtual Commons.AggregateData[] GetModuleAggregateData(Commons.AggregateArg arg, Commons.AggregateFile aggregateFile, Commons.AggregateZones zones)
        {
            // Produces one aggregate record for a pipe module. It returns null for no module data,
            // another module data type, a NonAggregate module, or a file without a "PipeModule"
            // group key. A null aggregateFile skips the group-key check.
            if( this.moduleData == null )
            {
                return null;
            }
            List<Commons.AggregateData> aggregateDataList = new List<Commons.AggregateData>();
            if (this.moduleData.DataType == Commons.ModuleData.DataTypes.Pipe)
            {
                Commons.PipeModuleData pipeModuleData = (Commons.PipeModuleData)this.moduleData;
                // 非集計
                if (pipeModuleData.NonAggregate)
                {
                    return null;
                }
                if (aggregateFile != null)
                {
                    if ( ! aggregateFile.ContainsGroupKey("PipeModule") )
                    {
                        return null;
                    }
                }

                // 単体形状集計を流用するために型はダクトを選択
                Commons.AggregateData[] dataArray = this.GetAggregateData(arg, null, zones);
                // The entity's own data is requested with no file, so the file filter does not
                // apply to it.
                if (dataArray == null) return null;

                Commons.AggregateDataPipeDuct baseData = null;
                // The first element that is an AggregateDataPipeDuct becomes the base record, and
                // later ones are ignored.
                for (int i = 0, length = dataArray.Length; i < length; i++)
                {
                    if (baseData != null) break;

                    baseData = dataArray[i] as Commons.AggregateDataPipeDuct;
                }
                // 基本情報を取得できない場合は集計情報無し扱い
                if (baseData == null) return null;

                Tools.AggregateDataPipeDuct aggregateData = new Commons.AggregateDataPipeDuct();
                aggregateDataList.Add(aggregateData);
                // The new record copies the base record, then the module's own values replace the
                // group, item, model number and size.
                aggregateData.Copy(baseData);
                aggregateData.GroupKey = "PipeModule";
                aggregateData.AssortGroup = GetAggregateGroupName("PipeOrDuct", "PipeModule");
                aggregateData.Item = this.ModuleTypeName;
                aggregateData.ModelNumber = pipeModuleData.Name;
                aggregateData.Size = pipeModuleData.Number;
                // A value of 1 counts the module once, whatever the base record held; the unit
                // comes from the "PipeModule" setting.
                aggregateData.Value = 1;
                string moduleType = "PipeModule";
                aggregateData.Unit = Application.AggregateInfos.GetUnit(moduleType);

                return aggregateDataList.ToArray();
            }

            return null;
        }

        #endregion
        #region 図面領域の判定

        /// <summary>
        /// Base entities report no floor-range match.
        /// </summary>
        public virtual bool IsDrawFloorRange(Viewport viewport)
        {
            return false;
        }
        #endregion

        #region エクスポート用プリミティブリストを取得するメソッド //////////////////////////

        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface, bool useSingleByLayer)
        {
            // Marker entities whose IsMarkerShape is true export nothing.
            IMarker marker = this as IMarker;
            if ( marker != null && marker.IsMarkerShape ) return null;

            ExportPrimitives primitives = this.GetExportPrimitives(drawingSurface);
            if( primitives != null && useSingleByLayer )
            {
                // Layer values apply only when useSingleByLayer is set and the entity's own width
                // or pattern is 0. A layer single setting of 0 leaves that attribute alone.
                if (this.PenWidth == 0 || this.PenPattern == 0)
                {
                    bool isSingleWidth = this.LayerSinglePenWidth != 0 && this.PenWidth == 0; // 単一太さ
                    bool isSinglePattern = this.LayerSinglePenPattern != 0 && this.PenPattern == 0; // 単一線種
                    if (isSingleWidth || isSinglePattern)
                    {
                        // The fill is applied to a clone, so the list from the one-argument
                        // overload is not modified.
                        ExportPrimitives clonePrimitives = primitives.Clone();

                        // レイヤペン太さをプリミティブに配分する
                        short penWidth = isSingleWidth ? (short)this.LayerPenWidth : (short)0;
                        short penPattern = isSinglePattern ? (short)this.LayerPenPattern : (short)0;
                        // Only primitives whose own width or pattern is 0 take the layer value.
                        // For example, with PenWidth 0, LayerSinglePenWidth nonzero and
                        // LayerPenWidth 3, primitives at width 0 become 3 and one at width 2 stays
                        // 2.
                        foreach ( Primitive primitive in clonePrimitives )
                        {
                            if ( isSingleWidth && primitive.GetPenWidth() == 0 )
                            {
                                primitive.SetPenWidth(penWidth);
                            }
                            if ( isSinglePattern && primitive.GetPenPattern() == 0 )
                            {
                                primitive.SetPenPattern(penPattern);
                            }
                        }
                        return clonePrimitives;
                    }
                }
            }
            // When no layer value applies, the list is returned unchanged, and it may be null.
            return primitives;
        }

        #endregion

        #region エンティティからIFCのシェイプIDを取得するメソッド //////////////////////////

        /// <summary>
        /// エンティティからIFCのシェイプIDを取得する
        /// </summary>
        /// <returns>IFCシェイプID(取得できない場合はempty) 
        /// </returns>
        public virtual string GetIfcShapeID()
        {
            // Base entities have no IFC shape ID and signal this with an empty string.
            return "";
        }

        #endregion

        #region IFC形状を取得するメソッド //////////////////////////

        /// <summary>
        /// IFC形状用のプリミティブリストを取得する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="divide">分割数</param>
        /// <returns>形状(null:形状なし)</returns>
        public virtual PrimitiveList GetIfcPrimitiveList(
            IDrawingSurface drawingSurface,
            DivideSetting divide)
        {
            // Entities that implement ICreatePrimitiveList supply their own list, and all others
            // give null. The surface and divide arguments are not used here.
            ICreatePrimitiveList createPrimitiveList = this as ICreatePrimitiveList;
            PrimitiveList list = null;
            if ( createPrimitiveList != null)
            {
                list = createPrimitiveList.CreatePrimitiveList();
            }
			return list;
        }

        #endregion

        #region IFC開口形状を取得するメソッド //////////////////////////

        /// <summary>
        /// IFC開口形状用のプリミティブリストを取得する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="divide">分割数</param>
        /// <returns>形状(null:形状なし)</returns>
        public virtual PrimitiveList GetIfcOpeningPrimitiveList(
            IDrawingSurface drawingSurface,
            DivideSetting divide)
        {

            // No opening shape is produced by default.
            return null;
        }

        #endregion

        #region Export2D形状を取得するメソッド //////////////////////////

        /// <summary>
        /// Export2D形状用のプリミティブリストを取得する
        /// </summary>
        public virtual PrimitiveList GetExport2DPrimitiveList(
            IDrawingSurface drawingSurface,
            Export2DSettings export2DSettings,
            CuttingLayoutInfoForExport2D cuttingInfoLayout)
        {

            // export2DSettings must not be null because UseSingleByLayer is read from it. A null
            // export list returns null before GetExport2DPrimitive is called.
            ExportPrimitives exportPrimitives = this.GetExportPrimitives(
                drawingSurface, export2DSettings.UseSingleByLayer);
            if (exportPrimitives == null)
            {
                return null;
            }
            return this.GetExport2DPrimitive(drawingSurface, export2DSettings,
                cuttingInfoLayout, exportPrimitives);
        }

        #endregion

    }
}
