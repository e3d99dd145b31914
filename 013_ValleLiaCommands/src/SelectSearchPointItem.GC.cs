using System;
using System.Collections.Generic;
using System.Drawing;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using PointF = ValleLia.Math.PointF;
using Line = ValleLia.Math.Line;

namespace ValleLia.Commands {

	/// <summary>
	/// The search itself: which snap points lie under the mouse, the point a pick stands for, and
	/// the marker drawn at the snap point.
	/// </summary>
	public abstract partial class SelectSearchPointItem {

		private partial class Item {
			/// <summary>
			/// Key of the point on its own entity (file, entity, kind and place); points that stand
			/// on no entity have none, so they are never taken for repeats.
			/// </summary>
			public string GetSearchPointKey() {
				if(this.DrawEntity == null) {
					return null;
				}
				return string.Format("{0}:{1}:{2}:{3}", this.ExternalID, this.DrawEntity.ID, (int)this.SearchPoint.PointType, GetPointKey());
			}
		}

		private partial class ItemsArray {
			/// <summary>
			/// Files the point under its kind. With unique set, a point already listed for the same
			/// entity at the same place is not listed again. With an OSnap type chosen, only points
			/// of that type (and points without one) are kept.
			/// </summary>
			public void Add(uint externalID, DrawEntity drawEntity, Viewport searchViewport, RectangleF searchRange, SearchPoint searchPoint, bool unique) {
				if(searchPoint == null) {
					return;
				}
				if(this.oSnapType != OSnapType.None && searchPoint.OSnapType != OSnapType.None && searchPoint.OSnapType != this.oSnapType) {
					return;
				}
				int index = (int)searchPoint.PointType;
				if(index < 0) {
					return;
				}
				if(index >= this.itemsArray.Length) {
					Array.Resize(ref this.itemsArray, index + 1);
				}
				var items = this.itemsArray[index];
				if(items == null) {
					items = new List<Item>();
					this.itemsArray[index] = items;
				}
				var item = new Item(externalID, drawEntity, searchViewport, searchRange, searchPoint);
				if(unique) {
					string key = item.GetSearchPointKey();
					if(key != null && items.Exists(other => other.DrawEntity == drawEntity && other.GetSearchPointKey() == key)) {
						return;
					}
				}
				// Points of the drawing itself come before those of referenced files when the
				// base file has priority.
				if(this.priorityPointType == PriorityPointTypes.Base && externalID == 0) {
					int first = items.FindIndex(other => other.ExternalID != 0);
					if(first >= 0) {
						items.Insert(first, item);
						return;
					}
				}
				items.Add(item);
			}
		}

		/// <summary>
		/// True when the mouse stands where a point can be taken: on a layout of this selection
		/// and, when points are taken in model space, over a view.
		/// </summary>
		protected bool IsEnableActiveMousePoint() {
			if(this.activeDrawingPanel == null || this.activeLayout == null) {
				return false;
			}
			if(GetSelectDrawingMode() == DrawingMode.Model && this.activeViewport == null) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The search range around the mouse in the coordinates of the given view (paper ones when
		/// the view is null).
		/// </summary>
		private RectangleF GetActiveSearchRange(Viewport viewport) {
			if(viewport != null) {
				return GetSearchRange(this.activeDrawingPanel, this.activeMousePoint, viewport, this.SearchRangeSize);
			}
			return GetSearchRange(this.activeDrawingPanel, this.activeMousePoint, this.SearchRangeSize);
		}

		/// <summary>
		/// True while the current snap point still lies in the search range around the mouse,
		/// so stepping through the candidates keeps it.
		/// </summary>
		protected bool IsEnableSearchPoint() {
			if(this.searchSearchPoint == null || this.activeDrawingPanel == null || this.searchLayout == null) {
				return false;
			}
			if(this.activeDrawingPanel.LayoutID != this.searchLayout.ID) {
				return false;
			}
			RectangleF range = GetActiveSearchRange(this.searchViewport);
			if(this.searchExternalID != 0 && this.searchViewport != null) {
				range = OffsetToExternal(range, this.searchViewport, this.searchExternalID);
			}
			return this.searchSearchPoint.Contains(range) && IsEnableSearchPoint(this.searchViewport, this.searchSearchPoint);
		}

		/// <summary>
		/// Moves a view's search range into the coordinates of a file referenced in it, as the
		/// entity search does.
		/// </summary>
		private static RectangleF OffsetToExternal(RectangleF range, Viewport viewport, uint externalID) {
			foreach(ExternalDrawEntities externalDrawEntities in viewport.ExternalDrawEntitiesList) {
				if(externalDrawEntities.SettingItem.ID == externalID) {
					PointF offset = externalDrawEntities.SettingItem.BasePoint * viewport.ToPaperMatrix * viewport.Scale;
					range.Offset(-offset.X, -offset.Y);
					break;
				}
			}
			return range;
		}

		/// <summary>
		/// Gathers the snap points under the mouse into searchItems, best first: in model space the
		/// entities of the view under the mouse (and of the files referenced in it), otherwise the
		/// entities of the layout; then the helper points and, for a normal search, the crossings
		/// of the lines found. Entities drawn last are tried first, and the search stops at 100
		/// points.
		/// </summary>
		private void SearchItems() {
			this.searchItems = null;
			if(this.activeDrawingPanel == null || this.activeLayout == null) {
				return;
			}
			this.searchLayout = this.activeLayout;
			this.searchDrawingMode = GetSelectDrawingMode();
			var items = new ItemsArray(this.PriorityPointType, this.osnapType);
			if(this.searchDrawingMode == DrawingMode.Model) {
				Viewport viewport = this.activeViewport;
				if(viewport == null) {
					return;
				}
				this.searchViewport = viewport;
				this.searchRange = GetActiveSearchRange(viewport);
				SearchDrawEntities(items, 0, viewport.DrawEntities, viewport, this.searchRange);
				foreach(ExternalDrawEntities externalDrawEntities in viewport.ExternalDrawEntitiesList) {
					if(items.Count >= 100) {
						break;
					}
					uint externalID = externalDrawEntities.SettingItem.ID;
					RectangleF range = OffsetToExternal(this.searchRange, viewport, externalID);
					SearchDrawEntities(items, externalID, externalDrawEntities.DrawEntities, viewport, range);
				}
			} else {
				this.searchViewport = this.activeViewport;
				this.searchRange = GetActiveSearchRange(null);
				SearchDrawEntities(items, 0, this.activeLayout.DrawEntities, null, this.searchRange);
			}
			SearchItemsInAdditionalPoint(items);
			if(this.searchMode == SearchMode.Normal) {
				SearchCrossItems(items);
			}
			if(this.osnapType != OSnapType.None) {
				this.searchItems = items.GetList(this.osnapType);
			} else {
				this.searchItems = items.GetList(Application.OSnapSettings);
			}
			this.searchItems.RemoveAll(item => this.NotSearchOSnapTypes.Contains(item.SearchPoint.OSnapType));
		}

		/// <summary>
		/// The snap points of the entities in the range: their points (normal search), their lines
		/// (line search), or where their lines cross the line of the point picked first (cross
		/// search).
		/// </summary>
		private void SearchDrawEntities(ItemsArray items, uint externalID, DrawEntities drawEntities, Viewport viewport, RectangleF range) {
			float scale = this.activeDrawingPanel.Scale;
			bool alt = IsNotUseLayerBySearch();
			IDrawingSurface surface = viewport != null ? (IDrawingSurface)viewport : this.activeLayout;
			Line crossLine = this.crossSelectedPoint != null ? this.crossSelectedPoint.SearchPointLine : Line.Empty;
			for(DrawEntity drawEntity = drawEntities.Tail; drawEntity != null; drawEntity = drawEntity.Prev) {
				if(items.Count >= 100) {
					return;
				}
				if(!drawEntity.IsSearchEntity(range, scale, alt) || !drawEntity.Intersects(range, scale) || !IsMatchSearchEntityType(drawEntity)) {
					continue;
				}
				var searchPoints = new SearchPoints();
				var found = new List<SearchPoint>();
				switch(this.searchMode) {
				case SearchMode.Line:
					drawEntity.GetSearchLine(surface, searchPoints);
					found.AddRange(searchPoints.FindLine(range));
					break;
				case SearchMode.Cross:
					if(crossLine.IsEmpty) {
						break;
					}
					drawEntity.GetSearchLine(surface, searchPoints);
					var crosses = new SearchPoints();
					foreach(SearchPoint onLine in searchPoints.List) {
						if(onLine.IsLine) {
							crosses.AddCross(onLine, crossLine, 0, 0);
						}
					}
					found.AddRange(crosses.FindAll(range));
					break;
				default:
					drawEntity.GetSearchPoint(surface, searchPoints);
					found.AddRange(searchPoints.FindAll(range));
					var lines = new SearchPoints();
					drawEntity.GetSearchLine(surface, lines);
					found.AddRange(lines.FindLine(range));
					break;
				}
				foreach(SearchPoint searchPoint in found) {
					if(IsEnableSearchPoint(viewport, searchPoint)) {
						items.Add(externalID, drawEntity, viewport, range, searchPoint);
					}
				}
			}
		}

		/// <summary>
		/// Fills the pick from the current snap point; with none, from the mouse itself (in model
		/// space the point of the view under the mouse, taken to the depth of basePoint when one
		/// is given). With the mouse off any layout, or off every view in model space, the pick is
		/// left empty. A pick in paper space has no view (as SetCommonMode reads it: on the layout's paper).
		/// </summary>
		protected void GetSelectedPoint(SelectedPoint item, ValleLia.Math.Point basePoint) {
			item.Reset();
			if(!IsEnableActiveMousePoint()) {
				return;
			}
			item.DrawingPanel = this.activeDrawingPanel;
			item.Layout = this.activeLayout;
			ValleLia.Math.Point point;
			if(this.searchSearchPoint != null) {
				SearchPoint searchPoint = this.searchSearchPoint;
				item.Viewport = this.searchDrawingMode == DrawingMode.Model ? this.searchViewport : null;
				item.SearchPointItem = searchPoint;
				item.SearchPointType = searchPoint.PointType;
				item.SearchOSnapType = searchPoint.OSnapType;
				item.SearchPropertyName = searchPoint.Name ?? string.Empty;
				item.PropertyName = searchPoint.PropertyName ?? string.Empty;
				DbEntity entity = this.searchDrawEntity != null ? this.searchDrawEntity.Entity as DbEntity : null;
				item.SearchEntity = entity;
				if(this.searchExternalID != 0) {
					item.SearchExternalEntity = entity;
				} else {
					item.Entity = entity;
				}
				point = searchPoint.Point;
			} else if(GetSelectDrawingMode() == DrawingMode.Model) {
				Viewport viewport = this.activeViewport;
				item.Viewport = viewport;
				point = viewport.PointToModel(this.activePaperPoint);
				if(!basePoint.IsEmpty()) {
					ValleLia.Math.Point normal = viewport.Normal;
					point += normal * ValleLia.Math.Point.Dot(basePoint - point, normal);
				}
			} else {
				point = this.activePaperPoint;
			}
			item.SearchPoint = point;
			item.ProjectPoint = point;
			item.RevisePoint = point;
			item.Point = point;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Draws a marker at the snap point: a square at a point, a circle on a line, a cross
		/// where lines cross; in the colour of searched entities, or of referenced ones.
		/// </summary>
		protected void DrawSearchPoint(DrawingPanel drawingPanel, Graphics graphics) {
			SearchPoint searchPoint = this.searchSearchPoint;
			if(searchPoint == null || this.activeDrawingPanel != drawingPanel || this.searchLayout == null || this.searchLayout.ID != drawingPanel.LayoutID) {
				return;
			}
			ValleLia.Math.Point paper = searchPoint.Point;
			if(this.searchViewport != null && this.searchDrawingMode == DrawingMode.Model) {
				paper = this.searchViewport.PointToPaper(paper);
			}
			System.Drawing.Point center = drawingPanel.PointToWindow((PointF)paper);
			int half = this.SearchRangeSize / 2;
			var rect = new Rectangle(center.X - half, center.Y - half, half * 2, half * 2);
			Color color = this.searchExternalID != 0 ? Application.SystemColors.SearchExternalEntity : Application.SystemColors.SearchEntity;
			using(var pen = new Pen(color, 2.0f)) {
				if(searchPoint.PointType == SearchPointType.Cross) {
					graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Bottom);
					graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Top);
				} else if(searchPoint.IsLine) {
					graphics.DrawEllipse(pen, rect);
				} else {
					graphics.DrawRectangle(pen, rect);
				}
			}
		}
	}
}
