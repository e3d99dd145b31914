/*
 * Decides how one entity is colored and clipped when drawn. GetDisplayCheckColor picks a branch
 * from the active CheckModeSetting mode, reads the entity's matching property value and looks it
 * up in that mode's color settings, returning CheckModeUnsetEntity whenever check mode is off, the
 * value is missing or the lookup gives Color.Empty. GetDisplayColor combines the entity's own pen
 * with the layer's print design for the surface. IsClipHide, IsClipTarget, IsClipCutTarget and
 * GetClipLineResult share one shape: for an external entity the external base viewport's clip is
 * checked first, then the viewport's own clip, and each step skips entities listed in that
 * viewport's show set.
 */
using System;
using System.Drawing;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities {
	// エンティティクラス
	public abstract partial class Entity : DbEntity {

		/// <summary>
		/// When debugging is on and the "IsIfc" debug switch is set, this and the column, wall and
		/// slab checks all return true for every entity, so one entity can count as all four kinds
		/// at once. Otherwise the answer comes from ifcInformation, and an entity without IFC
		/// information is never a beam.
		/// </summary>
		public bool IsIfcBeam() {
			if (Application.Debug && Application.GetDebug("IsIfc")) return true;
			if (ifcInformation == null) {
				return false;
			} else {
				return ifcInformation.IsIfcBeam();
			}
		}

		/// <summary>
		/// Same debug override and null rule as IsIfcBeam, delegating to the column test.
		/// </summary>
		public bool IsIfcColumn() {
			if (Application.Debug && Application.GetDebug("IsIfc")) return true;
			if (ifcInformation == null) {
				return false;
			} else {
				return ifcInformation.IsIfcColumn();
			}
		}

		/// <summary>
		/// Same debug override and null rule as IsIfcBeam, delegating to the wall test.
		/// </summary>
		public bool IsIfcWall() {
			if (Application.Debug && Application.GetDebug("IsIfc")) return true;
			if (ifcInformation == null) {
				return false;
			} else {
				return ifcInformation.IsIfcWall();
			}
		}

		/// <summary>
		/// Same debug override and null rule as IsIfcBeam, delegating to the slab test.
		/// </summary>
		public bool IsIfcSlab() {
			if (Application.Debug && Application.GetDebug("IsIfc")) return true;
			if (ifcInformation == null) {
				return false;
			} else {
				return ifcInformation.IsIfcSlab();
			}
		}

		/// <summary>
		/// チェックモードの表示色を取得する(内部座標指定なし)
		/// </summary>
		/// <returns></returns>
		public Color GetDisplayCheckColor() {

			// With check mode off, no setting is consulted and the entity gets the unset color.
			if (!CheckMode) {
				return Application.SystemColors.CheckModeUnsetEntity;
			}

			// Starts as Color.Empty so that any branch which finds nothing, or a mode matched by
			// no branch, ends at the final IsEmpty test and returns the unset color. Only the
			// first matching mode predicate in the chain is used.
			Color checkModeCategoryColor = Color.Empty;
			if (CheckModeSetting.IsCustomPropertyCheckMode()) { 
				// カスタムプロパティの色を取得する
				string category = CustomPropertySetting.ToCategoryKey(CheckModeSetting.CheckCustomProperty);
				string name = CustomPropertySetting.ToPropertyName(CheckModeSetting.CheckCustomProperty);
				string customValue = get_CustomProperty(category, name);
				if (String.IsNullOrEmpty(customValue)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				} else {
					string selectedCategory = CheckModeSetting.CheckCustomProperty;
					checkModeCategoryColor = CheckModeSetting.CheckCustomPropertyColorSettings.GetColor(selectedCategory, customValue);
				}
			} else if (CheckModeSetting.IsExternalPropertyCheckMode()) {
				// 外部プロパティの色を取得する
				string bimValue = null;
				ValleLia.Databases.Document doc = GetCurrentDocument();
				string category = ExternalProperties.ToCategory(CheckModeSetting.CheckExternalProperty);
				// The external value is read only when a setting exists for the category and its
				// type is Normal; any other category type leaves bimValue null, so the entity
				// falls to the unset color.
				ExternalPropertySetting setting = ExternalPropertySettings.GetSetting(doc, category);
				if (setting != null) {
					if (setting.CategoryType == ExternalPropertyCategoryType.Normal) {
						// 一般カテゴリの場合、BIMフォルダの物を優先的に取得する
						bimValue = get_ExternalProperty(CheckModeSetting.CheckExternalProperty);
					}
				}
				if (String.IsNullOrEmpty(bimValue)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				} else {
					string selectedCategoryType = CheckModeSetting.CheckExternalProperty;
					checkModeCategoryColor = CheckModeSetting.CheckExternalPropertyColorSettings.GetColor(selectedCategoryType, bimValue);
				}
			} else if (EnableZoneProperty && CheckModeSetting.IsZoneCheckMode()) {
				// プロパティ[Check]色を取得する
				string category = CheckModeSetting.GetZoneCategory();
				// The zone branch needs EnableZoneProperty; when it is false the chain moves on to
				// the later modes even if zone check mode is active.
				String checkZoneName = get_ZoneProperty(category);
				if (String.IsNullOrEmpty(checkZoneName)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				} else {
					checkModeCategoryColor = Database.ZoneSettingWithExternal.GetColor(category, checkZoneName);
				}
			} else if (EnableZoneProperty && CheckModeSetting.IsBoardTerritoryCheckMode()) {
				// プロパティ[入居者]色を取得する
				if (GetPropertyState("ElParentBoard.BoardName") != PropertyState.None) {
					string category = CheckModeSetting.GetZoneCategory();
					String checkZoneName = "";
					// The return value of GetParameter is ignored; if the parameter is absent
					// checkZoneName keeps its empty start value and the entity gets the unset
					// color.
					GetParameter("BoardName", ref checkZoneName);
					if (String.IsNullOrEmpty(checkZoneName)) {
						checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
					} else {
						checkModeCategoryColor = Database.ZoneSettingWithExternal.GetColor(category, checkZoneName);
					}
				} else {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				}
			} else if (CheckModeSetting.IsFloorCheckMode()) {
				// 配置図の色を取得する
				if (EnabledBaseFloor) {
					// The floor color is keyed by BaseFloor, which is read only when
					// EnabledBaseFloor is set.
					checkModeCategoryColor = CheckModeSetting.CheckFloorColorSettings.GetColor(BaseFloor);
				} else {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				}
			} else if (CheckModeSetting.IsEntityTreeCheckMode()) {
				// The entity-tree helper reports success through its return value; on false any
				// color it wrote is replaced by the unset color.
				if (!GetEntityTreeCheckModeColor(ref checkModeCategoryColor)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				}
			} else if (CheckModeSetting.IsFireCompartmentCheckMode()) {
				// The base implementation of this helper always returns false, so this mode yields
				// the unset color unless a derived entity overrides it.
				if (!GetCheckModeFireCompartmentColor(ref checkModeCategoryColor)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				}
			} else if (CheckModeSetting.IsProgressManagementCheckMode()) {
				// 工程管理の色を取得する
				checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				string selectedPropertyName = CheckModeSetting.CheckProgressManagementColorSettings.SelectedPropertyName;
				if (!String.IsNullOrEmpty(selectedPropertyName)) {
					String selectedValue = "";
					if (GetParameter(selectedPropertyName, ref selectedValue)) {
						CheckModeSetting.CheckProgressManagementColorSettings.GetProgressManagementDisplayCheckColor(selectedPropertyName, selectedValue, ref checkModeCategoryColor);
					}
				}
			} else if (CheckModeSetting.IsCaltaNoBIMCheckMode()) {
				// 設計塗装の色を取得する
				string colorKey = null;
				string selectedPropertyName = CheckModeSetting.CheckCaltaNoBIMProperty;
				// The painting record is looked up by GUIDForProperty; a null record leaves
				// colorKey null and gives the unset color.
				CaltaNoBimProperty caltanoBIM = get_CaltaNoBimProperty(GUIDForProperty);
				if (caltanoBIM != null) {
					// Each recognised selected property name picks one field of the record as the
					// lookup key; any other name leaves colorKey null, so the entity is shown
					// unset.
					if (selectedPropertyName == "色") {
						colorKey = caltanoBIM.ColorCode;
					} else if(selectedPropertyName == "タイムスタンプ") {
						// The timestamp is turned into text so it can serve as a lookup key like
						// the other string fields.
						colorKey = caltanoBIM.Timestamp.ToString();
					} else if (selectedPropertyName == "塗った人") {
						colorKey = caltanoBIM.UpdatedBy;
					} else if(selectedPropertyName == "凡例") {
						colorKey = caltanoBIM.Legend;
					} else if(selectedPropertyName == "凡例-色") {
						colorKey = caltanoBIM.LegendAndColor;
					}
				}
				if (String.IsNullOrEmpty(colorKey)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				} else {
					checkModeCategoryColor = CheckModeSetting.CheckCaltaNoBIMColorSettings.GetColor(selectedPropertyName, colorKey);
				}
			}

			// Catches a lookup that returned Color.Empty as well as the branches that set nothing.
			if (checkModeCategoryColor.IsEmpty) {
				return Application.SystemColors.CheckModeUnsetEntity;
			}
			return checkModeCategoryColor;
		}

		/// <summary>
		/// チェックモードの表示色を取得する(内部座標指定あり)
		/// </summary>
		/// <returns></returns>
		public Color GetDisplayCheckColor(ValleLia.Math.Point point) {

			// Same mode chain as the parameterless overload; only the zone and board territory
			// branches differ, using point when the entity itself has no zone name.
			if (!CheckMode) {
				return Application.SystemColors.CheckModeUnsetEntity;
			}

			Color checkModeCategoryColor = Color.Empty;
			if (CheckModeSetting.IsCustomPropertyCheckMode()) { 
				// カスタムプロパティの色を取得する
				string category = CustomPropertySetting.ToCategoryKey(CheckModeSetting.CheckCustomProperty);
				string name = CustomPropertySetting.ToPropertyName(CheckModeSetting.CheckCustomProperty);
				string customValue = get_CustomProperty(category, name);
				if (String.IsNullOrEmpty(customValue)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				} else {
					string selectedCategory = CheckModeSetting.CheckCustomProperty;
					checkModeCategoryColor = CheckModeSetting.CheckCustomPropertyColorSettings.GetColor(selectedCategory, customValue);
				}
			} else if (CheckModeSetting.IsExternalPropertyCheckMode()) {
				// 外部プロパティの色を取得する
				string bimValue = null;
				ValleLia.Databases.Document doc = GetCurrentDocument();
				string category = ExternalProperties.ToCategory(CheckModeSetting.CheckExternalProperty);
				ExternalPropertySetting setting = ExternalPropertySettings.GetSetting(doc, category);
				if (setting != null) {
					if (setting.CategoryType == ExternalPropertyCategoryType.Normal) {
						// 一般カテゴリの場合、BIMフォルダの物を優先的に取得する
						bimValue = get_ExternalProperty(CheckModeSetting.CheckExternalProperty);
					}
				}
				if (String.IsNullOrEmpty(bimValue)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				} else {
					string selectedCategoryType = CheckModeSetting.CheckExternalProperty;
					checkModeCategoryColor = CheckModeSetting.CheckExternalPropertyColorSettings.GetColor(selectedCategoryType, bimValue);
				}
			} else if (EnableZoneProperty && CheckModeSetting.IsZoneCheckMode()) {
				// プロパティ[入居者]色を取得する
				string category = CheckModeSetting.GetZoneCategory();
				String checkZoneName = get_ZoneProperty(category);
				if (String.IsNullOrEmpty(checkZoneName)) {
					// With no zone name on the entity, the zone containing point is searched for
					// instead; if none is found the color stays Empty and the final check turns it
					// into the unset color.
					ZoneData zoneData = GetZoneInnerPoint(category, point, true);
					if (zoneData != null) {
						checkModeCategoryColor = zoneData.Color;
					}
				} else {
					checkModeCategoryColor = Database.ZoneSettingWithExternal.GetColor(category, checkZoneName);
				}
			} else if (EnableZoneProperty && CheckModeSetting.IsBoardTerritoryCheckMode()) {
				// プロパティ[入居者]色を取得する
				if (GetPropertyState("ElParentBoard.BoardName") != PropertyState.None) {
					string category = CheckModeSetting.GetZoneCategory();
					String checkZoneName = "";
					GetParameter("BoardName", ref checkZoneName);
					if (String.IsNullOrEmpty(checkZoneName)) {
						// Same point-based fallback as the zone branch, used when the board name
						// parameter is empty.
						ZoneData zoneData = GetZoneInnerPoint(category, point, true);
						if (zoneData != null) {
							checkModeCategoryColor = zoneData.Color;
						}
					} else {
						checkModeCategoryColor = Database.ZoneSettingWithExternal.GetColor(category, checkZoneName);
					}
				} else {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				}
			} else if (CheckModeSetting.IsFloorCheckMode()) {
				// 配置図の色を取得する
				if (EnabledBaseFloor) {
					checkModeCategoryColor = CheckModeSetting.CheckFloorColorSettings.GetColor(BaseFloor);
				} else {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				}
			} else if (CheckModeSetting.IsEntityTreeCheckMode()) {
				if (!GetEntityTreeCheckModeColor(ref checkModeCategoryColor)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				}
			} else if (CheckModeSetting.IsFireCompartmentCheckMode()) {
				if (!GetCheckModeFireCompartmentColor(ref checkModeCategoryColor)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				}
			} else if (CheckModeSetting.IsProgressManagementCheckMode()) {
				// 工程管理の色を取得する
				checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				string selectedPropertyName = CheckModeSetting.CheckProgressManagementColorSettings.SelectedPropertyName;
				if (!String.IsNullOrEmpty(selectedPropertyName)) {
					String selectedValue = "";
					if (GetParameter(selectedPropertyName, ref selectedValue)) {
						CheckModeSetting.CheckProgressManagementColorSettings.GetProgressManagementDisplayCheckColor(selectedPropertyName, selectedValue, ref checkModeCategoryColor);
					}
				}
			} else if (CheckModeSetting.IsCaltaNoBIMCheckMode()) {
				// 設計塗装の色を取得する
				string colorKey = null;
				string selectedPropertyName = CheckModeSetting.CheckCaltaNoBIMProperty;
				CaltaNoBimProperty caltanoBIM = get_CaltaNoBimProperty(GUIDForProperty);
				if (caltanoBIM != null) {
					if (selectedPropertyName == "色") {
						colorKey = caltanoBIM.ColorCode;
					} else if(selectedPropertyName == "タイムスタンプ") {
						colorKey = caltanoBIM.Timestamp.ToString();
					} else if (selectedPropertyName == "塗った人") {
						colorKey = caltanoBIM.UpdatedBy;
					} else if(selectedPropertyName == "凡例") {
						colorKey = caltanoBIM.Legend;
					} else if(selectedPropertyName == "凡例-色") {
						colorKey = caltanoBIM.LegendAndColor;
					}
				}
				if (String.IsNullOrEmpty(colorKey)) {
					checkModeCategoryColor = Application.SystemColors.CheckModeUnsetEntity;
				} else {
					checkModeCategoryColor = CheckModeSetting.CheckCaltaNoBIMColorSettings.GetColor(selectedPropertyName, colorKey);
				}
			}

			// Catches Empty left by a failed point lookup or by a color setting that returned
			// Empty.
			if (checkModeCategoryColor.IsEmpty) {
				return Application.SystemColors.CheckModeUnsetEntity;
			}
			return checkModeCategoryColor;
		}

		/// <summary>
		/// チェックモードの表示色を取得する
		/// </summary>
		/// <param name="inSide">trueの場合、位置情報から、部屋を特定し、部屋色を返す</param>
		/// <returns></returns>
		public Color GetDisplayCheckColor(bool inSide) {

			// Despite the parameter's documented meaning, true simply returns the parameterless
			// result and no position is used; false returns the unset color without checking the
			// mode.
			if (inSide) {
				return GetDisplayCheckColor();
			} else {
				return Application.SystemColors.CheckModeUnsetEntity;
			}
		}

		/// <summary>
		/// Derived entities override this to supply a fire compartment color; returning false tells
		/// GetDisplayCheckColor to use the unset color.
		/// </summary>
		public virtual bool GetCheckModeFireCompartmentColor(ref Color color) {
			color = Color.Empty;
			return false;
		}

		/// <summary>
		/// A PenColor of 0 follows the layer: the print design's PenColor wins if non-zero, else
		/// LayerPenColor. A non-zero PenColor can still be replaced by a non-zero OverridePenColor.
		/// Example: PenColor 0, design pen 0, layer pen 5 gives 5; PenColor 3 with override 7 gives
		/// 7.
		/// </summary>
		public short GetDisplayColor(IDrawingSurface drawingSurface) {
			PrintDesignEx srcPrintDesign = new PrintDesignEx();
			uint layerID = this.layerID;
			// Fills srcPrintDesign with the print design of the entity's layer for this surface;
			// both branches below read it.
			Database.GetPrintDesign(layerID, drawingSurface, srcPrintDesign);

			if (PenColor == 0) {
				short penColor = srcPrintDesign.PenColor;
				if (penColor != 0) {
					return penColor;
				}
				return LayerPenColor;
			} else {
				short penColor = srcPrintDesign.OverridePenColor;
				if (penColor != 0) {
					return penColor;
				}
				return PenColor;
			}
		}

		public bool IsShowClipHide(Viewport viewport) {
			// A viewport with NotClip shows clip-hidden entities regardless of the global setting.
			if (viewport.NotClip) {
				return true;
			}

			// Otherwise the global ShowClipHideEntity setting decides, but never for a viewport
			// bar.
			if (Application.StaticSettings.ShowClipHideEntity && !viewport.IsViewportBar) {
				return true;
			}
			return false;
		}

		public bool IsShowClipped(IDrawingSurface drawingSurface) {
			// True only when the global setting is on, the surface is building neither
			// clip-hidden-only nor facility component entities, and the surface is a viewport that
			// is not a viewport bar.
			if (Application.StaticSettings.ShowClipHideEntity) {
				if (drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.ClipHideOnly) {
					if (drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.FacilityComponent) {
						if (drawingSurface.Type == DrawingSurfaceType.Viewport) {
							Viewport viewport = (Viewport)drawingSurface;
							if (!viewport.IsViewportBar) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// エンティティがクリッピングボックスによりクリッピングされた場合は、non-zero値。
		/// クリッピングされていないか、クリッピングボックスとIntersectsしない場合は0。
		/// </summary>
		/// <param name="viewport"></param>
		/// <param name="showClipHide">ShowClipHide=ON</param>
		/// <returns></returns>
		public bool IsClipHide(Viewport viewport, bool showClipHide) {
			// Entities flagged NonClip are never hidden by any clip.
			if (NonClip) {
				return false;
			}


			if (!IsExternal) {
				// For an internal entity, showClipHide disables both the hide list and the clip
				// test below.
				if (showClipHide) {
					return false;
				}
				// ↓　クリッピングベースを使用している場合は、親ビューポートのクリッピングは無効にする。
				if (viewport.HideEntityIDs != null) {
					if (viewport.HideEntityIDs.Contains(ID)) {
						return true;
					}
				}
				// ↑
				if (viewport.Clip != null) {
					// A null ShowEntityIDs exempts nothing; an entity that is not exempt is hidden
					// only when it does not intersect the viewport's clip box.
					if (viewport.ShowEntityIDs == null ||				// 【特許・サービス】
						!viewport.ShowEntityIDs.Contains(ID)) {
						if (!IntersectsViewportClipBox(viewport)) {
							return true;
						}
					}
				}
			} else {
				// For external entities, a non-null viewport-bar set acts as an allow list keyed
				// by ExternalID and ID; any external entity missing from it is hidden.
				if (viewport.ShowExternalEntityIDsOfViewportBar != null) {
					if (!viewport.ShowExternalEntityIDsOfViewportBar.Contains(ExternalID, ID)) {
						return true;
					}
				}
				// The external base viewport's hide list and clip are keyed by ID alone and are
				// applied even when showClipHide is true.
				Viewport externalBaseViewport = viewport.ExternalBaseViewport;
				if (externalBaseViewport != null) {
					if (externalBaseViewport.HideEntityIDs != null) {
						if (viewport.ExternalBaseViewport.HideEntityIDs.Contains(ID)) {
							return true;
						}
					}
					if (viewport.ExternalBaseViewport.Clip != null) {
						if (viewport.ExternalBaseViewport.ShowEntityIDs == null ||				// 【特許・サービス】
							!viewport.ExternalBaseViewport.ShowEntityIDs.Contains(ID)) {
							if (!IntersectsViewportClipBox(viewport.ExternalBaseViewport)) {
								return true;
							}
						}
					}
				}
				// The viewport's own external hide list and clip apply only when showClipHide is
				// false.
				if (!showClipHide) {
					if (viewport.HideExternalEntityIDs != null) {
						if (viewport.HideExternalEntityIDs.Contains(ExternalID, ID)) {
							return true;
						}
					}
					// The viewport's own clip reaches external entities only without an external
					// base viewport or when that base is set to use the original clip, and only if
					// the clip targets external entities.
					if (viewport.ExternalBaseViewport == null || viewport.ExternalBaseViewportUseOriginalClip) {
						if (viewport.Clip != null && viewport.Clip.TargetExternal) {
							if (viewport.ShowExternalEntityIDs == null ||				// 【特許・サービス】
								!viewport.ShowExternalEntityIDs.Contains(ExternalID, ID)) {
								if (!IntersectsViewportClipBox(viewport)) {
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		public bool IsClipHide(Viewport viewport) {
			// Convenience overload that treats showClipHide as off.
			return IsClipHide(viewport, false);
		}

		public bool IsClipTarget(bool isPrivateViewport, IDrawingSurface drawingSurface) {
			// Only viewport surfaces clip; a null or non-viewport surface is never a clip target.
			// Unlike IsClipHide, no intersection test is made here: the result says only whether a
			// clip applies to the entity.
			if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport) {
				Viewport viewport = (Viewport)drawingSurface;
				if (IsExternal) {
					Viewport externalBaseViewport = viewport.ExternalBaseViewport;
					if (externalBaseViewport != null && externalBaseViewport.Clip != null) {
						// A clip applies in a private viewport only if it targets all entities; in
						// a non-private viewport it always applies.
						if (viewport.ExternalBaseViewport.Clip.TargetAll || !isPrivateViewport) {
							if (viewport.ExternalBaseViewport.ClipBox != null) {
								// 親ビューポートの親クリッピングでShowEntityIDSに表示されていないエンティティはtrueを返す。
								if (viewport.ExternalBaseViewport.ShowEntityIDs == null ||				// 【特許・サービス】
									!viewport.ExternalBaseViewport.ShowEntityIDs.Contains(ID)) {
									return true;
								}
							}
						}
					}
				}
				if (viewport.Clip != null) {
					// Same TargetAll or non-private rule for the viewport's own clip, which also
					// needs a clip box.
					if (viewport.Clip.TargetAll || !isPrivateViewport) {
						if (viewport.ClipBox != null) {
							if (!IsExternal) {
								// 親ビューポートの個別クリッピングでShowEntityIDSに表示されていないエンティティはtrueを返す。
								if (viewport.ShowEntityIDs == null ||						// 【特許・サービス】
									!viewport.ShowEntityIDs.Contains(ID)) {
									return true;
								}
							} else {
								// An external entity is subject to the viewport's own clip under
								// the same base-viewport and TargetExternal conditions as in
								// IsClipHide, unless exempted by ShowExternalEntityIDs.
								if (viewport.ExternalBaseViewport == null || viewport.ExternalBaseViewportUseOriginalClip) {
									if (viewport.Clip.TargetExternal) {

										if (viewport.ShowExternalEntityIDs == null ||				// 【特許・サービス】
											!viewport.ShowExternalEntityIDs.Contains(ExternalID, ID)) {
											return true;
										}
									}
								}
							}
						}
					}
				}
				return false;
			}
			return false;
		}

		public bool IsClipCutTarget(ViewportClip.CutTypes cutType, bool isPrivateViewport, IDrawingSurface drawingSurface, bool clip) {
			// Mirrors IsClipTarget, but each clip counts only if its IsCut accepts cutType, and
			// the viewport's own clip is considered only when clip is true.
			if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport) {
				Viewport viewport = (Viewport)drawingSurface;
				if (IsExternal) {
					Viewport externalBaseViewport = viewport.ExternalBaseViewport;
					if (externalBaseViewport != null && externalBaseViewport.Clip != null) {
						if (viewport.ExternalBaseViewport.Clip.TargetAll || !isPrivateViewport) {
							if (viewport.ExternalBaseViewport.ClipBox != null) {
								// 親ビューポートの親クリッピングでShowEntityIDSに表示されていないエンティティはtrueを返す。
								if (viewport.ExternalBaseViewport.ShowEntityIDs == null ||				// 【特許・サービス】
									!viewport.ExternalBaseViewport.ShowEntityIDs.Contains(ID)) {
									// The base viewport's clip is checked whatever the clip
									// argument is.
									if (viewport.ExternalBaseViewport.Clip.IsCut(cutType)) {
										return true;
									}
								}
							}
						}
					}
				}
				if (clip && viewport.Clip != null) {
					if (viewport.Clip.TargetAll || !isPrivateViewport) {
						if (viewport.ClipBox != null) {
							// The empty branch is the exemption: an entity listed in
							// ShowEntityIDs, or a clip that does not cut for cutType, falls
							// through to false.
							if (!IsExternal) {
								// 親ビューポートの個別クリッピングでShowEntityIDSに表示されていないエンティティはtrueを返す。
								if ((viewport.ShowEntityIDs != null &&						// 【特許・サービス】
									viewport.ShowEntityIDs.Contains(ID)) || !viewport.Clip.IsCut(cutType)) {
								} else {
									return true;
								}
							} else {
								if (viewport.ExternalBaseViewport == null || viewport.ExternalBaseViewportUseOriginalClip) {
									if (viewport.Clip.TargetExternal) {

										if (viewport.ShowExternalEntityIDs != null &&				// 【特許・サービス】
											viewport.ShowExternalEntityIDs.Contains(ExternalID, ID)) {
										} else {
											// An external entity not in ShowExternalEntityIDs is a
											// target only when the clip cuts for cutType.
											if (viewport.Clip.IsCut(cutType)) {
												return true;
											}
										}
									}
								}
							}
						}
					}
				}
				return false;
			}
			return false;
		}

		public bool IsClipCutTarget(ViewportClip.CutTypes cutType, bool isPrivateViewport, IDrawingSurface drawingSurface) {
			// Convenience overload that includes the viewport's own clip.
			return IsClipCutTarget(cutType, isPrivateViewport, drawingSurface, true);
		}

		/// <summary>
		/// 一般式に変形された線情報の論理座標空間での中心点が
		/// クリッピングボックスの内外を確認し、
		/// クリッピングボックス内にあった場合は、
		/// 関連情報を引数として渡された結果のリストに格納して返す。
		/// </summary>
		public ViewportClipBox.ClipLineResultList GetClipLineResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, ViewportClipBox.ClipLineResultList clipLineResults, IDrawingSurface drawingSurface, bool clip, ref bool clipped, ref bool clippedOfExternalBaseViewport) {
			// Both flags are reset first so callers never see values from an earlier call. The
			// line list is passed through the base viewport's clip box first and then the own clip
			// box, each ClipLine call may replace the list, and the two flags record separately
			// which clip acted.
			clipped = false;
			clippedOfExternalBaseViewport = false;
			if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport) {
				Viewport viewport = (Viewport)drawingSurface;
				if (IsExternal) {
					Viewport externalBaseViewport = viewport.ExternalBaseViewport;
					if (externalBaseViewport != null && externalBaseViewport.Clip != null) {
						if (viewport.ExternalBaseViewport.Clip.TargetAll || !isPrivateViewport) {
							if (viewport.ExternalBaseViewport.ClipBox != null) {
								// 親ビューポートの親クリッピングでShowEntityIDSに表示中のエンティティはクリッピングしない。
								if (viewport.ExternalBaseViewport.ShowEntityIDs != null &&				// 【特許・サービス】
									viewport.ExternalBaseViewport.ShowEntityIDs.Contains(ID)) {
								} else {
									Viewport baseviewport = viewport.ExternalBaseViewport;
									// IsCut tells ClipLine whether this clip cuts for the
									// requested cutType; clippedOfExternalBaseViewport receives
									// the outcome.
									clipLineResults = viewport.ExternalBaseViewport.ClipBox.ClipLine(clipLineResults, baseviewport.Clip.IsCut(cutType), ref clippedOfExternalBaseViewport);
								}
							}
						}
					}
				}
				if (clip && viewport.Clip != null) {
					if (viewport.Clip.TargetAll || !isPrivateViewport) {
						if (viewport.ClipBox != null) {
							if (!IsExternal) {
								// 親ビューポートの個別クリッピングでShowEntityIDSに表示中のエンティティはクリッピングしない。
								if (viewport.ShowEntityIDs != null &&						// 【特許・サービス】
									viewport.ShowEntityIDs.Contains(ID)) {
								} else {
									// The exemption and external conditions match IsClipCutTarget;
									// clipped receives the outcome of the viewport's own clip.
									clipLineResults = viewport.ClipBox.ClipLine(clipLineResults, viewport.Clip.IsCut(cutType), ref clipped);
								}
							} else {
								if (viewport.ExternalBaseViewport == null || viewport.ExternalBaseViewportUseOriginalClip) {
									if (viewport.Clip.TargetExternal) {

										if (viewport.ShowExternalEntityIDs != null &&				// 【特許・サービス】
											viewport.ShowExternalEntityIDs.Contains(ExternalID, ID)) {
										} else {
											clipLineResults = viewport.ClipBox.ClipLine(clipLineResults, viewport.Clip.IsCut(cutType), ref clipped);
										}
									}
								}
							}
						}
					}
				}
				// For a viewport the list returned is the one after both clip steps, or the input
				// list unchanged if neither applied.
				return clipLineResults;
			} else {
				// A null or non-viewport surface returns the input list untouched with both flags
				// false.
				return clipLineResults;
			}
		}
		public ViewportClipBox.ClipLineResultList GetClipLineResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Line line, IDrawingSurface drawingSurface, bool clip, ref bool clipped, ref bool clippedOfExternalBaseViewport) {
			// Wraps the single line in a new result list before clipping.
			ViewportClipBox.ClipLineResultList clipLineResults = new ViewportClipBox.ClipLineResultList(line);
			return GetClipLineResult(cutType, isPrivateViewport, clipLineResults, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
		}
		public ViewportClipBox.ClipLineResultList GetClipLineResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Line line, IDrawingSurface drawingSurface, bool clip, ref bool clipped) {
			// Callers of this overload do not see whether the external base viewport clipped the
			// line.
			bool clippedOfExternalBaseViewport = false;
			return GetClipLineResult(cutType, isPrivateViewport, line, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
		}
		public ViewportClipBox.ClipLineResultList GetClipLineResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Line line, IDrawingSurface drawingSurface, bool clip) {
			// Both flags are discarded; only the resulting list is returned.
			bool clipped;
			bool clippedOfExternalBaseViewport = false;
			clipped = false;
			return GetClipLineResult(cutType, isPrivateViewport, line, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
		}
	}
}
