/*
 * Builds blink-partition text labels for the linked entities, picks and orders the entities that
 * get labels, and handles the style-panel events that rebuild or reset the preview.
 * CreateTextsForBlinkPartition makes one BlinkPartitionText per linked entity and configures it
 * from the panel format and the blink-partition panel. It sets each label's offset according to
 * the radio type, and it records the shift each label takes up at its projected base point, so
 * later labels at the same point stack beyond it. GetEntities flattens the current selection into
 * a deduplicated list, replaces selected single lines with the route they sit on, and then filters
 * and reorders the list. The event handlers clear the pending entity and entityDict, and then
 * either return to entity selection or rebuild the route information and move on to point picking.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Primitives;
using static ValleLia.Primitives.Text;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using static ValleLia.Application;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Commands.Facility {
	public partial class RouteInfomationTextCreate : Command {
		
		/// <summary>
		/// Creates one label for each item of linkEntities that is an Entity. When p1 is null, the
		/// lead line is added without a point and the offset code is skipped. plist and shiflist
		/// are parallel lists. Index i of plist holds a base point transformed by the viewport
		/// matrix with Z set to 0, and shiflist[i] holds the total edge shift of the labels already
		/// placed at that point.
		/// </summary>
		private void CreateTextsForBlinkPartition(SelectedPoint p1) {
			
			// The fields that CheckParameters reads are cleared first, so a text left from an
			// earlier build is not validated or kept alongside these.
			this.CancelUpdateEntities();
			this.entity = null;
			this.entityDict = null;
			
			if (this.linkEntities != null) {
				
				BlinkPartitionText entity;
				Entity iEntity;
				TextFormatSetting format;

				PointArray plist = new PointArray();
				PointArray shiflist = new PointArray();

				Point normal = Point.Empty;
				
				// In modes other than Route, the first label's offset, flattened in paper space,
				// is kept in lastOffset and reused as the base offset of every later label.
				bool isFirstLabel = true;
				Point lastOffset = Point.Empty;
				
				foreach (DbEntity dbent in this.linkEntities) {
					
					// facilityEntity is null when dbent is not a FacilityEntity; it is used only
					// by GetFormatString.
					FacilityEntity facilityEntity = dbent as FacilityEntity;
					
					iEntity = dbent as Entity;
					if (iEntity != null) {
						
						entity = (BlinkPartitionText)this.CreateEntity(typeof(BlinkPartitionText));
						entity.SetCommonMode(null, this.CurrentViewport, this.DesignPanel.ModelMode);

						format = this.panelFormat.Format;
						entity.AutoResizeOfOffset = false;

						// A negative panel scale means the scale comes from the view: the inverse
						// of the viewport's transform scale, then of the drawing surface's, else
						// 1. A TransformScale of 0.01 gives StandardScale 100. The zero checks
						// avoid dividing by zero.
						if (this.panelFormat.StandardScale < 0) {
							if (this.CurrentViewport != null && this.CurrentViewport.TransformScale != 0) {
								entity.StandardScale = 1.0 / this.CurrentViewport.TransformScale;
							} else if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0) {
								entity.StandardScale = 1.0 / entity.OwnerDrawingSurface.TransformScale;
							} else {
								entity.StandardScale = 1;
							}
						} else {
							entity.StandardScale = this.panelFormat.StandardScale;
						}
						entity.FontName = format.FamilyName;
						entity.Bold = format.Bold;
						entity.Italic = format.Italic;
						entity.Size = format.TextSize;
						entity.FontRatio = format.Magnification;
						entity.CharVacancy = format.Space;
						entity.LineVacancy = format.LineSpace;
						entity.HorizontalMargin = format.LeftRightMargin;
						entity.VerticalMargin = format.TopBottomMargin;
						entity.TextType = DrawingType.Upper;
						
						// The decoration type is parsed from the panel's string value.
						// UpdateExtendedDecorationSpace runs after both the type and the size are
						// set, so the space it computes uses both.
						entity.ExtendedDecorationForBlinkPartition = StringConvert.ToEnum<BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition>(panelBlinkPartition.ExtendedDecoration);
						entity.ExtendedDecorationSize = panelBlinkPartition.Diameter;
						entity.UpdateExtendedDecorationSpace();
						
						entity.OffsetAngle = panelBlinkPartition.Angle;
						
						entity.ColumnDisplay = panelBlinkPartition.IsColumnDisplay;
						// The column number, reverse and keep-vector settings are copied only when
						// column display is on; otherwise the values the entity was created with
						// stay.
						if (panelBlinkPartition.IsColumnDisplay) {
							entity.ColumnNumber = panelBlinkPartition.ColumnNumber;
							entity.IsBlinkPartitionReverse = panelBlinkPartition.IsReverse;
							entity.KeepTextVector = panelBlinkPartition.IsKeepTextVector;
						}
						
						TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;
						entity.Background = style.Background;

						entity.OriginFormat = this.GetFormatString(facilityEntity);
						
						// With manual layer selection the panel's layer is used; otherwise the
						// label follows the linked entity's layer.
						if (this.LayerPanel.ManualChecked) {
							entity.LayerID = this.GetLayerID();
						} else {
							entity.LayerID = iEntity.LayerID;
						}
						entity.PenColor = this.DesignPanel.Color;
						entity.PenWidth = this.DesignPanel.Width;
						entity.PenPattern = this.DesignPanel.Pattern;
						entity.Tentative = false;
						
						entity.BaseAlignment = panelBlinkPartition.BaseAlignment;

						// The label starts with Z as its normal and X as its direction, and both
						// are then converted into model space through the picking viewport, or the
						// current viewport when there is no pick.
						normal = Point.ZVector;
						entity.Normal = normal;
						
						Point vector = Point.XVector;
						entity.Vector = vector;
						
						Point forcusVector = new Point();
						
						if (p1 != null && p1.Viewport != null) {
							
							entity.Normal = p1.Viewport.VectorToModel(entity.Normal);
							entity.Vector = p1.Viewport.VectorToModel(entity.Vector);
							if (!forcusVector.IsEmpty()) {
								forcusVector = p1.Viewport.VectorToPaper(forcusVector);
								
								if (!forcusVector.IsNearXY()) {
									forcusVector.Z = 0;
									forcusVector = forcusVector.UnitVector();
									
									entity.Vector = p1.Viewport.VectorToModel(forcusVector);
								}								
							}

						} else if (this.CurrentViewport != null) {
							
							entity.Normal = this.CurrentViewport.VectorToModel(entity.Normal);
							entity.Vector = this.CurrentViewport.VectorToModel(entity.Vector);
							if (!forcusVector.IsEmpty()) {
								forcusVector = this.CurrentViewport.VectorToPaper(forcusVector);

								if (!forcusVector.IsNearXY()) {
									forcusVector.Z = 0;
									forcusVector = forcusVector.UnitVector();
									
									entity.Vector = this.CurrentViewport.VectorToModel(forcusVector);
								}
							}
						}
						
						
						// addIsFirstLine records that a stored shift has already been added to the
						// offset, so the general pass further down does not add it a second time.
						bool addIsFirstLine = false;
						if (p1 != null) {
							entity.AddLeadLineEntity(iEntity.ExternalID, iEntity.ID, p1.Point);
							
							Point offset = new Point();
							
							// In Route mode GetBasePoint may supply the offset; otherwise the pick
							// point is used. The Route branch below then sets Offset again.
							if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route
							    && GetBasePoint(p1, ref offset)) {
								entity.SetOffset(offset);
								
							} else {
								entity.SetOffset(p1.Point);
							}

							if (this.GetRadioType() != RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route) {
								
								// The first label's offset goes to paper space, loses its Z
								// component and comes back to model space, removing any depth
								// relative to the view. Later labels take lastOffset plus the
								// shift stored for their projected base point, when plist has one.
								if (isFirstLabel) {
									
									var paperLastOffset = p1.Viewport.VectorToPaper(entity.Offset);
									paperLastOffset.Z = 0;
									var modelLastOffset = p1.Viewport.VectorToModel(paperLastOffset);
									entity.Offset = modelLastOffset;
									
									isFirstLabel = false;
									lastOffset = entity.Offset;
								} else {

									Matrix matrix = p1.Viewport.TransformMatrix;
									Point first = entity.BasePoint * matrix;
									first.Z = 0.0;
									int i = plist.IndexOf(first);
									if (i >= 0) {
										entity.Offset = lastOffset + shiflist[i];
										addIsFirstLine = true;
									} else {
										entity.Offset = lastOffset;
									}
								}
								
								// An empty offset is replaced by a 1e-6 Z component, so Offset is
								// never left empty.
								if (entity.Offset.IsEmpty()) {
									entity.Offset = new Point(0, 0, 0.000001);
								}
							} else {
								
								// Route mode measures from the route-information base point when
								// the entity is an IRouteInfomation, honouring the connect-center
								// option, and otherwise from its base point. ExternalBasePoint is
								// added so the center is in the same space as the pick point.
								Point center = new Point();
								if (iEntity is IRouteInfomation) {
									center = ((IRouteInfomation) iEntity).GetRouteInfomationBasePoint(this.IsUseConnectCenter());
								} else {
									center = iEntity.BasePoint;
								}
								center += iEntity.ExternalBasePoint;
								
								// When GetIRoute finds a route, the label sits on its base with no
								// offset. Otherwise the offset is snapped to one viewport axis.
								if (this.GetIRoute(iEntity) != null) {
									
									entity.Offset = Point.Empty;
									
								} else {
								    Point xVector = Point.XVector;
									Point yVector = Point.YVector;
									if (this.CurrentViewport != null) {
										xVector = this.CurrentViewport.Vector;
										yVector = this.CurrentViewport.YVector;
									}
									
									// xLen and yLen are Point.Valvavan of the pick-to-center
									// vector with each viewport axis, and the larger absolute
									// value chooses the axis. With xLen 5 and yLen -3, the offset
									// becomes xVector*5, plus any stored shift.
									double xLen = Point.Valvavan(p1.Point - center, xVector);
									double yLen = Point.Valvavan(p1.Point - center, yVector);
									
									Matrix matrix = p1.Viewport.TransformMatrix;
									Point first = entity.BasePoint * matrix;
									first.Z = 0.0;
									int i = plist.IndexOf(first);
									
									if (System.Math.Abs(xLen) >= System.Math.Abs(yLen)) {
										if (i >= 0) {
											entity.Offset = xVector * xLen + shiflist[i];
											addIsFirstLine = true;
										} else {
											entity.Offset = xVector * xLen;
										}
									} else {
										if (i >= 0) {
											entity.Offset = yVector * yLen + shiflist[i];
											addIsFirstLine = true;
										} else {
											entity.Offset = yVector * yLen;
										}
									}
								}						
							}
						} else {
							
							entity.AddLeadLineEntity(iEntity.ExternalID, iEntity.ID);
						}
						

						// This catches every label whose offset has not yet taken a stored shift,
						// including first labels and labels without a pick. It adds the shift
						// recorded for the same base point projected through the current viewport.
						if (this.CurrentViewport != null && addIsFirstLine == false) {
							Matrix matrix = this.CurrentViewport.TransformMatrix;
							Point first = entity.BasePoint * matrix;
							first.Z = 0.0;
							int i = plist.IndexOf(first);
							if (i >= 0) {
								entity.Offset += shiflist[i];
							}
						}

						entity.TextPositionLocked = this.IsFixPos();
						
						// A label that fails validation is deleted and its errors are shown; no
						// edge shift is recorded for it.
						StringCollection errs = new StringCollection();
						if (entity.CheckParameters(errs) == false) {
							entity.Delete();
							entity = null;

							if (errs.Count > 0) {
								Message.Stock.Error(errs);
							}
						}

						// For a valid label, its edge in the viewport gives the shift
						// ptList[3]-ptList[0]. The shift is added to the entry for its projected
						// base point, or appended as a new pair. If two labels at one point each
						// have shift (0,-10), a third label there gets (0,-20).
						if (entity != null) {
							Point[] ptList = null;
							
							if (p1 != null) {
								ptList = entity.GetEdge(p1.Viewport);
								
							} else if (this.CurrentViewport != null) {
								ptList = entity.GetEdge(this.CurrentViewport);
							}
							
							if (ptList != null) {
								Point first = new Point();								
								
								if (p1 != null) {
									Matrix matrix = p1.Viewport.TransformMatrix;
									first = entity.BasePoint * matrix;
								} else {
									Matrix matrix = this.CurrentViewport.TransformMatrix;
									first = entity.BasePoint * matrix;
								}
								first.Z = 0.0;
								
								int i = plist.IndexOf(first);
								if (i >= 0) {
									Point shift = ptList[3] - ptList[0];
									shiflist[i] = shiflist[i] + shift;
								} else {
								  	plist.Add(first);
								    Point shift = ptList[3] - ptList[0];
									shiflist.Add(shift);
								}
							}
						}
					}
				}			
			}
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A single pending entity takes priority. Otherwise every dictionary entry must pass, and
		/// checking stops at the first failure, so errs holds only that entry's messages. An empty
		/// dictionary passes; with neither, the result is false.
		/// </summary>
		private bool CheckParameters(StringCollection errs) {
			
			RouteInfomationText ent = this.entity;
			if (ent != null) {
				bool valid = ent.CheckParameters(errs);
				GC.KeepAlive(this);
				return valid;
			}
			
			EntityKeyDictionary<RouteInfomationText> dic = this.entityDict;
			if (dic != null) {
				foreach (var e in dic.Values) {
					if (e.CheckParameters(errs) == false) {
						GC.KeepAlive(this);
						return false;
					}
				}
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Entities are deduplicated by EntityKey, and the first occurrence is kept. A selected
		/// SingleLine is replaced by the route found by GetSingleCenterRouteEntity. The line's
		/// midpoint plus its ExternalBasePoint is stored in singleCenterPoint under the route's ID,
		/// and a later line for the same route overwrites it.
		/// </summary>
		private List<DbEntity> GetEntities(SelectEntity selectEntity) {
			
			List<DbEntity> list = new List<DbEntity>();
			// The center map is rebuilt on every call, so centers from an earlier selection do not
			// remain.
			this.singleCenterPoint.Clear();
			
			List<SelectedEntity> selected = selectEntity.GetTotalSelectedEntityList();
			
			EntityKeySet singleCenterRouteEntitySet = new EntityKeySet();
			
			foreach (SelectedEntity se in selected) {
				if (se.Entity.GetType() == typeof(SingleLine)) {
					SingleLine singleLine = (SingleLine) se.Entity;
					var routeEntity = this.GetSingleCenterRouteEntity(singleLine, se.Viewport.ID, singleCenterRouteEntitySet);
					
					if (routeEntity != null) {
						
						bool exists = false;
						foreach (var x in list) {
							var key = routeEntity.EntityKey;
							if (x.EntityKey == key) {
								exists = true;
								break;
							}
						}
						
						if (exists == false) {
							list.Add(routeEntity);
						}
						
						var middlePoint = singleLine.EndPoint;
						var centerPoint = (singleLine.StartPoint + middlePoint) / 2;
						var extbasePoint = singleLine.ExternalBasePoint;
						this.singleCenterPoint[routeEntity.ID] = centerPoint + extbasePoint;
					}
				} else {
				
					bool exists = false;
					foreach (var x in list) {
						var key = se.Entity.EntityKey;
						if (x.EntityKey == key) {
							exists = true;
							break;
						}
					}
					
					if (exists == false) {
						list.Add(se.Entity);
					}
				}
			}

			// Entities connected to single lines but not chosen as their route are dropped. The
			// loop runs backwards so RemoveAt does not shift the items still to be visited.
			if (singleCenterRouteEntitySet.Count > 0) {
				int i = list.Count - 1;
				if (i >= 0) {
					do {
						var key = list[i].EntityKey;
						if (singleCenterRouteEntitySet.Contains(key)) {
							list.RemoveAt(i);
						}
					} while (--i >= 0);
				}
			}
			
			DbEntity changeLeadlineEntity = null;

			// For number-type text, the route nearest the cursor moves to the top unless the mode
			// is Center. ShowTarget first filters through OnSelectingEntity. With fewer than two
			// entities, nothing is reordered. With only-one checked, a successful
			// MovedOnlyOneRouteToTop makes the first entity the lead-line entity; otherwise
			// fabricateOnlyOne is cleared.
			if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType)) {
				
				bool fabNoExistsFlag = this.GetRadioType() != RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center;
				bool moveNearestToTop = fabNoExistsFlag;

				if (this.panelFabricateApproach != null) {
					
					if (this.panelFabricateApproach.ShowTarget) {
						
						List<DbEntity> newList = new List<DbEntity>();
						
						foreach (DbEntity dbEnt in list) {
							if (this.OnSelectingEntity(dbEnt)) {
								newList.Add(dbEnt);
							}
						}
						list = newList;
					}

					if (list.Count < 2) {
						moveNearestToTop = false;
						
					} else if (this.panelFabricateApproach.CheckedOnlyOne) {
						if (this.MovedOnlyOneRouteToTop(list)) {
							changeLeadlineEntity = list[0];
							moveNearestToTop = false;
						}
						
					} else {
						this.fabricateOnlyOne = null;
					}
				}
				
				if (moveNearestToTop) {
					this.MovedCursorNearestRouteToTop(list);
					changeLeadlineEntity = list[0];
				}
				
			} else if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free || this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Default || this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2) {
				if (list.Count > 1) {
					this.RemoveNotRouteEntities(list);
				}
			}

			// A stored leadlineEntityID overrides the earlier lead-line choice by moving that
			// entity to the top.
			if (this.leadlineEntityID.HasValue) {
				
				EntityKey leadlineEntityKey = this.leadlineEntityID.Value;
				
				this.MovedEntityIDToTop(leadlineEntityKey, list);
				if (list.Count > 0) {
					changeLeadlineEntity = list[0];
				}
			}
			
			// Sorting can move the chosen lead-line entity, so it is moved back to the top after
			// GetSortedEntities.
			switch (this.GetRadioType()) {
				case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center:
				case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route:
				case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free:
					list = this.GetSortedEntities(list);

					if (changeLeadlineEntity != null) {
						
						EntityKey changeleadlineEntityKey = changeLeadlineEntity.EntityKey;

						this.MovedEntityIDToTop(changeleadlineEntityKey, list);
					}
					break;
				default:
					break;
			}
			
			
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Returns null when the line has no connected IDs. The first connected route whose
		/// container movement lies on an edge through the line's midpoint is returned. Every other
		/// connected facility entity that is found goes into otherSingleLineEntitySet, which the
		/// caller uses to remove them. The midpoint here excludes ExternalBasePoint.
		/// </summary>
		private FacilityEntity GetSingleCenterRouteEntity(SingleLine singleLine, uint viewportID, EntityKeySet otherSingleLineEntitySet) {
			FacilityEntity entity;
			
			List<uint> connectSingleLineIDs = singleLine.GetSingleLineIDs(viewportID);
			if (connectSingleLineIDs == null) {
				GC.KeepAlive(this);
				return null;
			}
			
			var endPoint = singleLine.EndPoint;
			var centerPoint = (singleLine.StartPoint + endPoint) / 2;

			FacilityEntity retEntity = null;
			
			foreach (uint id in connectSingleLineIDs) {
				entity = this.FindEntity(singleLine.ExternalID, id) as FacilityEntity;
				if (entity != null) {
					
					if (retEntity == null && entity.IsRoute()) {
						ContainerNode container = entity.GetContainerNode();
						if (container != null && container.Movement.IsOnLineWithEdge(centerPoint)) {
							retEntity = entity;
							continue;
						}
					}
					
					var key = entity.EntityKey;
					otherSingleLineEntitySet.Add(key);
				}
			}
			
			GC.KeepAlive(this);
			return retEntity;
		}		
		
		/// <summary>
		/// If any route that is not a neck is present, everything else is removed: non-facility
		/// entities, non-routes and necks. Otherwise only necks are removed. Removed items go into
		/// a fresh removedEntities list. Items are collected before removal, and the outer loop
		/// breaks at once, because ents changes while it is being enumerated.
		/// </summary>
		private void RemoveNotRouteEntities(List<DbEntity> ents) {
			this.removedEntities = new List<DbEntity>();
			
			bool removed = false;
			
			foreach (DbEntity en in ents) {
				FacilityEntity fen = en as FacilityEntity;
				if (fen != null) {
					if (fen.IsRoute() && fen.IsNeck() == false) {
						
						List<DbEntity> nexEnts = new List<DbEntity>();
						
						foreach (DbEntity e in ents) {
							FacilityEntity fe = e as FacilityEntity;
							if (fe == null || fe.IsRoute() == false || fe.IsNeck()) {
								nexEnts.Add(e);
							}
						}
						
						foreach (DbEntity e in nexEnts) {
							this.removedEntities.Add(e);
							ents.Remove(e);
						}
						removed = true;
						break;
					}	
				}
			}
			
			
			if (removed == false) {
				List<DbEntity> nexEnts = new List<DbEntity>();
				
				foreach (DbEntity e in ents) {
					FacilityEntity fe = e as FacilityEntity;
					if (fe != null && fe.IsNeck()) {
						nexEnts.Add(e);
					}
				}
				
				foreach (DbEntity e in nexEnts) {
					this.removedEntities.Add(e);
					ents.Remove(e);
				}				
			}
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Returns true at the first route in ents.Values, and false for an empty collection.
		/// </summary>
		private bool HaveRoute(DbEntities ents) {
			
			foreach (DbEntity dbEnt in ents.Values) {
				FacilityEntity fent = dbEnt as FacilityEntity;
				if (fent != null && fent.IsRoute()) {
					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		
		/// <summary>
		/// Pending texts, the rubber item and the lead-line tracker are cleared first, so the
		/// preview is rebuilt for the new mode.
		/// </summary>
		private void RadioButtonChanged(Object sender, EventArgs e) {
			
			this.CancelUpdateEntities();
			this.entity = null;
			this.entityDict = null;

			this.rubberItem.Clear();
			this.rubberItem.Visible = false;

			if (this.changeLeadlineEntityTracker != null) {
				this.RemoveTracker(this.changeLeadlineEntityTracker);
				this.changeLeadlineEntityTracker = null;
			}

			// && binds tighter than ||: the reset happens when nothing is selected, or when
			// single-select mode has two or more selections.
			if (this.selectEntity.TotalCount == 0 || this.IsMultiSelect() == false && this.selectEntity.TotalCount >= 2) {
				this.selectTextPoint.Clear();
				this.selectTextPoint.SetBasePoint();
				this.selectEntity.Clear();
				
				this.leadlineEntityID = null;
				this.SelectItem = this.selectEntity;
				
				if (this.IsMultiSelect()) {
					this.OperationMessage = string.Format("{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。", this.routeInfoName, this.targetName);
				} else {
					this.OperationMessage = string.Format("{0}を記入する{1}を選択します", this.routeInfoName, this.targetName);
				}
				
				return; 
			}

			// In multiple-select mode, while entities are still being picked, the mode change
			// waits until the selection is confirmed.
			if (this.panelFabricateApproach != null && this.panelFabricateApproach.MultipleSelectMode) {
				if (this.SelectItem == this.selectEntity) {
					return;
				}
			}
			
			this.CreateRouteInfomation();
			
			switch (this.GetRadioType()) {
				case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Default:
				case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2:
					this.OperationMessage = "引出し線の位置を指定します";
					// Setting null first means the next line assigns selectTextPoint as a change
					// from null, even when it was already the current item.
					if (this.SelectItem == this.selectTextPoint) {
						this.SelectItem = null;
					}
					this.SelectItem = this.selectTextPoint;
					this.selectTextPoint.Clear();
					this.selectTextPoint.SetBasePoint();
					
					
					if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType)) {
						this.ShowChangeBasePointTracker();
					}

					this.ReviceSelectTextPointPanel();

					break;
				case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center:
					this.OperationMessage = string.Format("{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。", this.routeInfoName, this.targetName);
					this.SelectItem = this.selectEntity;

					this.DisplayCenterRubber();
					break;
				case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route:
				case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free:
					this.OperationMessage = string.Format("{0}の位置を指定します", this.routeInfoName);
					
					if (this.SelectItem == this.selectTextPoint) {
						this.SelectItem = null;
					}
					this.SelectItem = this.selectTextPoint;
					
					this.selectTextPoint.Clear();
					this.selectTextPoint.SetBasePoint();
					
					if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType)) {
						this.ShowChangeBasePointTracker();
					}
					break;
			}
		}
		
		private void AngleChanged(Object sender, EventArgs e) {
			this.ReviceSelectTextPointPanel();
		}

		/// <summary>
		/// The lead-line entity defaults to the first linked entity before the rubber preview is
		/// rebuilt. If no rubber items result, an error is shown, pending texts are dropped, and
		/// point picking falls back to entity selection.
		/// </summary>
		private void FabricateFormatChanged(Object sender, EventArgs e) {
			
			if (this.leadlineEntityID == null) {
				if (this.linkEntities != null && this.linkEntities.Count > 0) {
					this.leadlineEntityID = this.linkEntities[0].EntityKey;
				}
			}
			
			this.UpdateFabricateRubberRouteInfomationText(true);
			this.ShowFabricateNumberRubber();

			if (this.rubberItems != null && this.rubberItems.Count != 0) {
				this.Invalidate();
			} else {
				
				Message.Error(this.GetNoRouteWithNumberingExistsMessage());

				this.CancelUpdateEntities();
				this.entity = null;
				this.entityDict = null;

				if (this.SelectItem == this.selectTextPoint) {
					this.BackwardToSelectEntity();

					if (this.IsMultiSelect()) {
						this.OperationMessage = string.Format("{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。", this.routeInfoName, this.targetName);
					} else {
						this.OperationMessage = string.Format("{0}を記入する{1}を選択します", this.routeInfoName, this.targetName);
					}
				}
			}
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Every number-mode change resets the command before the numbering rubber is shown again;
		/// each fabricate-approach option change below only resets it.
		/// </summary>
		private void NumberModeChanged(Object sender, EventArgs e) {
			this.AllReset();
			this.ShowFabricateNumberRubber();
		}

		private void FabricateApproachMultipleSelectModeChanged(Object sender, EventArgs e) {
			this.AllReset();
		}

		private void FabricateApproachTargetRouteCheckChanged(Object sender, EventArgs e) {
			this.AllReset();
		}
		
		private void FabricateApproachTargetFittingCheckChanged(Object sender, EventArgs e) {
			this.AllReset();
		}
		
		/// <summary>
		/// This uses the same lead-line default as FabricateFormatChanged, but only refreshes the
		/// rubber text, with no check for an empty result.
		/// </summary>
		private void FabricateApproachOnlyOneCheckChanged(Object sender, EventArgs e) {
			if (this.leadlineEntityID == null) {
				if (this.linkEntities != null && this.linkEntities.Count > 0) {
					this.leadlineEntityID = this.linkEntities[0].EntityKey;
				}
			}
			
			this.UpdateFabricateRubberRouteInfomationText(true);
		}
	}
}
