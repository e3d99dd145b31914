/*
 * Builds the property-palette data for the current selection and assembles the on-screen trackers
 * (handles, measure buttons and a route-information label) for the entity held in the selection's
 * tracker parameters. The GetPropertyDataInfos overloads take the first eligible selected entity
 * as a reference, build palette data from it, then compare the remaining entities against that
 * shared data in parallel. GetPropertyValue reduces a property over several entities to one common
 * value. ShowTracker clears the old trackers and rebuilds them, calling CreateModuleTrackers,
 * CreateRouteInfomationTracker and the measure-tracker builders. GetRouteInfomationCommand decides
 * whether a route-information label is offered at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ValleLia;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public partial class PropertyCommand : Command, IMainFormSelectBarValueListCreator
	{
        #region プロパティパレットデータ要求メソッド

        /// <summary>
		/// プロパティパレットデータ要求メソッド(選択要素からプロパティパレット表示用データを取得)
		/// </summary>
		/// <param name="externalID">
		/// 0:選択要素一覧から、プロパティパレットデータを取得。
        /// 上記以外:指定したユニークIDを持つ、拡張可能要素のプロパティ。
		/// </param>
		/// <returns>プロパティパレット表示用データ</returns>
		private PropertyDataInfos GetPropertyDataInfos(uint externalID)
		{
			// entity becomes the reference entity, which is the first eligible item in list order,
			// and items collects every later eligible item for comparison against it.
			DbEntity entity = null;
			var items = new List<DbEntity>();
            List<SelectedEntity> list;
			// An ID of 0 reads the ordinary selection; any other ID reads the external items, and
			// the ExternalID test below keeps only entities carrying that ID.
			if (externalID == 0)
			{
				list = this.selectEntity.Items;
			}
			else
			{
                list = this.selectEntity.ExternalItems;
			}
			foreach (SelectedEntity item in list)
			{
				if (externalID == item.Entity.ExternalID)
				{
					// Module members other than the module base are skipped, so a module
					// contributes one entry through its base entity.
					if (!item.Entity.IsModule || item.Entity.IsModuleBase)
					{
						if (entity == null)
						{
							entity = item.Entity;
						}
						else
						{
							items.Add(item.Entity);
						}
					}
				}
			}
			// Reached when nothing matched, such as an empty selection or no item with the
			// requested ExternalID.
			if (entity == null)
			{
				//プロパティデータの取得元が無い
				GC.KeepAlive(this);
				return null;
			}
			PropertyDataInfos propertyDataInfos = this.CreatePropertyDataInfos(entity, false);
            // The order matters: states of all other entities are checked before
            // SetSamePropertyDataInfos merges them, and values are set from the reference before
            // CheckValue compares the others against them.
            if (items.Count > 0)
			{
				// CheckState runs concurrently on the one shared propertyDataInfos, and the loop
				// is bracketed by BeginParallel/EndParallel on the application-wide PropertyInfos.
				Application.PropertyInfos.BeginParallel();
				Parallel.ForEach(items, new Action<DbEntity>(propertyDataInfos.CheckState));
                Application.PropertyInfos.EndParallel();
				this.SetSamePropertyDataInfos(entity, items, propertyDataInfos);
			}
            this.SetValuePropertyDataInfos(entity, propertyDataInfos);
			if (items.Count > 0)
			{
				Application.PropertyInfos.BeginParallel();
				Parallel.ForEach(items, new Action<DbEntity>(propertyDataInfos.CheckValue));
				Application.PropertyInfos.EndParallel();
			}
			// Keeps this command instance reachable until the result has been built.
			GC.KeepAlive(this);
			return propertyDataInfos;
		}
        /// <summary>
        /// Merges the ordinary and external selections as chosen by the two flags, with no
        /// ExternalID filter; ordinary items are scanned first, so the reference entity comes from
        /// them whenever one qualifies.
        /// </summary>
        private PropertyDataInfos GetPropertyDataInfos([MarshalAs(UnmanagedType.U1)] bool current, [MarshalAs(UnmanagedType.U1)] bool external)
        {
			DbEntity entity = null;
			List<DbEntity> items = new List<DbEntity>();
			if (current)
			{
				foreach (SelectedEntity item in this.selectEntity.Items)
				{
					if (!item.Entity.IsModule || item.Entity.IsModuleBase)
					{
						if (entity == null)
						{
							entity = item.Entity;
						}
						else
						{
							items.Add(item.Entity);
						}
					}
				}
			}
			if (external)
			{
				foreach (SelectedEntity externalItem in this.selectEntity.ExternalItems)
				{
					if (!externalItem.Entity.IsModule || externalItem.Entity.IsModuleBase)
					{
						if (entity == null)
						{
							entity = externalItem.Entity;
						}
						else
						{
							items.Add(externalItem.Entity);
						}
					}
				}
			}
			// Null when both flags are false or neither list holds an eligible entity.
			if (entity == null)
			{
				//プロパティデータの取得元が無い
				GC.KeepAlive(this);
				return null;
			}
			PropertyDataInfos propertyDataInfos = this.CreatePropertyDataInfos(entity, false);
			if (items.Count > 0)
			{
				Application.PropertyInfos.BeginParallel();
				Parallel.ForEach(items, new Action<DbEntity>(propertyDataInfos.CheckState));
				Application.PropertyInfos.EndParallel();
				this.SetSamePropertyDataInfos(entity, items, propertyDataInfos);
			}
			this.SetValuePropertyDataInfos(entity, propertyDataInfos);
			if (items.Count > 0)
			{
				Application.PropertyInfos.BeginParallel();
				Parallel.ForEach(items, new Action<DbEntity>(propertyDataInfos.CheckValue));
				Application.PropertyInfos.EndParallel();
			}
			GC.KeepAlive(this);
			return propertyDataInfos;
		}

        /// <summary>
		/// プロパティデータ 取得メソッド
		/// </summary>
		/// <param name="entities">プロパティデータ 取得対象要素列</param>
		/// <param name="propertyID">プロパティデータ識別ID(InternalIDまたはブラウザ表示時のプロパティID)</param>
		/// <returns>プロパティ値</returns>
		private string GetPropertyValue(DbEntities entities, string propertyID)
		{
			string result = null;
			string text = null;
			// Unknown property IDs give null straight away.
			PropertyInfo propertyInfo = Application.PropertyInfos[propertyID];
			if (propertyInfo == null)
			{
				//プロパティが無い
				GC.KeepAlive(this);
				return null;
			}			
			bool hasFirstValue = false;
			// Returns a value only when all entities agree: "100" and "100" give "100", while
			// "100" and "200" give null. Entities lacking the parameter are skipped without
			// clearing the result, and if none supplies it the result stays null.
			foreach (DbEntity value in entities.Values)
			{
				if (value.IsStatusSearch)
				{
					if (value.GetParameter(propertyInfo.ParameterName, ref text))
					{
						if (!hasFirstValue)
						{
							result = text;
							hasFirstValue = true;
						}
						else if (result != text)
						{
							result = null;
							break;
						}
					}
				}
				else
				{
					// A single entity with IsStatusSearch false makes the whole result null.
					result = null;
					break;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

        #endregion

        /// <summary>
        /// トラッカーの表示メソッド
        /// </summary>
		private void ShowTracker()
		{
			// Existing trackers are cleared first, so each call replaces rather than adds to what
			// is shown.
			this.ClearTracker();
			if (this.selectEntity.TrackerParam.Entity != null)
			{
				Trackers trackers = null;
				// Only non-external marker-shape entities get their own handles; the viewport is
				// used when present, otherwise the layout, and the entity must be drawn on that
				// surface.
				if (this.selectEntity.TrackerParam.Entity is IMarker && ((IMarker)this.selectEntity.TrackerParam.Entity).IsMarkerShape && !this.selectEntity.TrackerParam.Entity.IsExternal)
				{
					if (this.selectEntity.TrackerParam.Viewport != null)
					{
						Viewport viewport = this.selectEntity.TrackerParam.Viewport;
						if (this.selectEntity.TrackerParam.Entity.IsDraw(viewport))
						{
							// Modules get combined handles from their members plus rotate/move
							// handles instead of the entity's own trackers.
							if (this.selectEntity.TrackerParam.Entity.IsModule)
							{
								trackers = this.CreateModuleTrackers(this.selectEntity.TrackerParam.Entity, this.selectEntity.TrackerParam.Viewport, this.selectEntity.TrackerParam.SelectPoint);
							}
							else
							{
								trackers = this.selectEntity.TrackerParam.Entity.CreateTrackers(this.selectEntity.TrackerParam.Viewport, this.selectEntity.TrackerParam.SelectPoint);
							}
						}
					}
					else if (this.selectEntity.TrackerParam.Layout != null)
					{
						Layout layout = this.selectEntity.TrackerParam.Layout;
						if (this.selectEntity.TrackerParam.Entity.IsDraw(layout))
						{
							if (this.selectEntity.TrackerParam.Entity.IsModule)
							{
								trackers = this.CreateModuleTrackers(this.selectEntity.TrackerParam.Entity, this.selectEntity.TrackerParam.Layout, this.selectEntity.TrackerParam.SelectPoint);
							}
							else
							{
								trackers = this.selectEntity.TrackerParam.Entity.CreateTrackers(this.selectEntity.TrackerParam.Layout, this.selectEntity.TrackerParam.SelectPoint);
							}
						}
					}
					if (trackers != null)
					{
						// In the electric option or electric mode, route handles are pruned from
						// the tracker set before it is shown.
						if (Application.Info.ElectricOption || Application.ElectricMode)
						{
                            RemoveRouteHandleForElectricOption(selectEntity.TrackerParam.Entity, trackers);
						}
					}
				}
				// Measure and route-info trackers need the MeasureRubber setting, a drawing panel
				// and a viewport, and unlike the handles above they are also built for external
				// entities.
				if (Application.StaticSettings.MeasureRubber && this.selectEntity.TrackerParam.DrawingPanel != null && this.selectEntity.TrackerParam.Viewport != null)
				{
					bool isDrawn;
					if (!this.selectEntity.TrackerParam.Entity.IsExternal)
					{
						Viewport viewport = this.selectEntity.TrackerParam.Viewport;
						isDrawn = this.selectEntity.TrackerParam.Entity.IsDraw(viewport);
					}
					else
					{
						Viewport viewport = this.selectEntity.TrackerParam.Viewport;
						// For an external entity, IsDraw is evaluated between
						// BeginExternalViewport and EndExternalViewport on the same viewport.
						this.selectEntity.TrackerParam.Entity.BeginExternalViewport(viewport);
						Viewport viewport2 = this.selectEntity.TrackerParam.Viewport;
						isDrawn = this.selectEntity.TrackerParam.Entity.IsDraw(viewport2);
						viewport = this.selectEntity.TrackerParam.Viewport;
						this.selectEntity.TrackerParam.Entity.EndExternalViewport(viewport);
					}
					if (isDrawn)
					{
						Trackers trackers2 = this.CreateMeasureTrackers(this.selectEntity.TrackerParam);
						if (trackers2 != null)
						{
							this.AddTrackers(trackers2);
						}
						Tracker tracker = this.CreateRouteInfomationTracker(this.selectEntity.TrackerParam.Entity, this.selectEntity.TrackerParam.Viewport, this.selectEntity.TrackerParam.SelectPoint);
						if (tracker != null)
						{
							if (trackers != null)
							{
								// The label is adjusted vertically against the main handles only
								// when those exist.
								tracker.AddOffsetY(this.selectEntity.TrackerParam.DrawingPanel, trackers);
							}
							this.AddTracker(tracker);
						}
					}
				}
				// Main handles are added last, after any measure and route-information trackers.
				if (trackers != null)
				{
					this.AddTrackers(trackers);
				}
			}
		}

        /// <summary>
        /// モジュールのトラッカー作成メソッド
        /// </summary>
		private Trackers CreateModuleTrackers(DbEntity entity, IDrawingSurface drawingSurface, Point point)
        {
            Trackers trackers = new Trackers();

            // 構成要素へのトラッカー作成
            DbEntities moduleEntities = entity.GetModuleEntities();
            moduleEntities.Add(entity);
            foreach (DbEntity entity2 in moduleEntities)
            {
                Trackers trackers2 = entity2.CreateTrackers(drawingSurface, point);
                if (trackers2 != null)
                {
                    foreach (Tracker tracker in trackers2.List)
                    {
                        if (tracker.UseInModule)
                        {
                            trackers.Add(tracker);
                        }
                    }
                }
            }

            string s = null;
            // Rotate and move handles are created only when the module has a BasePoint parameter.
            if (entity.GetParameter("BasePoint", ref s))
            {
                Point basePoint = Point.Parse(s);

                bool canRotate = true;
                // For pipe modules, rotation is disabled when any facility entity in the command
                // shares a container ID with a member of this module but belongs to another
                // module.
                if (entity.ModuleType == "System.Module.Pipe")
                {
                    UInt32Collection containerIDList = new UInt32Collection();
                    foreach (DbEntity item in moduleEntities)
                    {
                        FacilityEntity fe = item as FacilityEntity;
                        if (fe != null)
                        {
                            if (!containerIDList.Contains(fe.ContainerID))
                            {
                                containerIDList.Add(fe.ContainerID);
                            }
                        }
                    }
                    foreach (FacilityEntity item in this.get_Entities(typeof(FacilityEntity)))
                    {
                        // A container ID of 0 is never matched.
                        if (item.ContainerID != 0)
                        {
                            if (containerIDList.Contains(item.ContainerID))
                            {
                                //継手
                                if (item.ModuleID != entity.ModuleID)
                                {
                                    //同一配管系に相対する配管モジュールが有る
                                    canRotate = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (canRotate)
                {
                    string s2 = null;
                    if (entity.GetParameter("Vector", ref s2))
                    {
                        Point vector = Point.Parse(s2);
                        // The handle direction is the angle of the perpendicular to the module's
                        // Vector; a NaN or infinite angle falls back to 0.
                        Point upVector = vector.Vertical();
                        double angle = upVector.AngleXY();

                        if (double.IsInfinity(angle) || double.IsNaN(angle))
                        {
                            angle = 0;
                        }
                        Tracker tracker = new Tracker();
                        // Argument layout is layout ID, viewport ID, base point and angle joined
                        // by '|'; the move handle below puts the entity ID in the last slot
                        // instead.
                        string s3 = string.Format("TrackerInfo|{0}|{1}|{2}|{3}", drawingSurface.LayoutID, drawingSurface.ViewportID, basePoint, angle);
                        tracker.SetCommand("Cmd.Common.Rotate", s3);
                        tracker.LayoutID = drawingSurface.LayoutID;
                        // Null when the drawing surface is a Layout rather than a Viewport.
                        tracker.Viewport = (drawingSurface as Viewport);
                        tracker.Point = basePoint;

                        // The rotate handle sits 24 units from the base point along the rotated
                        // direction; at angle 0 this gives Width 24 and Height 0, and the Y
                        // component is negated into the height.
                        Point off = new Point(24, 0, 0);
                        off.RotateZ(angle);
                        off.Round(0);

                        tracker.ClientColorNo = SystemColorNo.HotPink;
                        tracker.Type = TrackerType.TriangleAxis;
                        tracker.CursorName = "Rotate";
                        tracker.Mode = TrackerMode.Toresta;
                        tracker.Offset.Width = (int)off.X;
                        tracker.Offset.Height = (int)(-off.Y);
                        trackers.Add(tracker);
                    }
                }
                Tracker tracker2 = new Tracker();
                string s4 = string.Format("TrackerInfo|{0}|{1}|{2}|{3}", drawingSurface.LayoutID, drawingSurface.ViewportID, basePoint, entity.ID);
                tracker2.SetCommand("Cmd.Common.Move", s4);
                tracker2.LayoutID = drawingSurface.LayoutID;
                tracker2.Viewport = (drawingSurface as Viewport);
                tracker2.Point = basePoint;
                tracker2.ClientColorNo = SystemColorNo.OrangeRed;
                tracker2.CursorName = "Move";
                tracker2.Mode = TrackerMode.Toresta;
                trackers.Add(tracker2);
            }
            GC.KeepAlive(this);
            return trackers;
        }

		/// <summary>
		/// 経路情報の作成メソッド
		/// </summary>
		private TrackerTextButton CreateRouteInfomationTracker(DbEntity entity, Viewport viewport, Point point)
		{
			// No label is built unless the entity's context menu offers one of the
			// route-information commands.
			string routeInfomationCommand = this.GetRouteInfomationCommand(entity);
			if (string.IsNullOrEmpty(routeInfomationCommand))
			{
                GC.KeepAlive(this);
                return null;
			}
			// Template of link fields; electric wires show the article mark type name on the first
			// line instead of the appellation.
			string text = "{#Link#}:{#EntityID/#}:Common.Appellation::名称{#/Link#}\r\n{#Link#}:{#EntityID/#}:Route.BaseFloorName::基準フロア{#/Link#}{#Link#}:{#EntityID/#}:Route.Height:d0:高さ{#/Link#}";
			ElectricWire electricWire = entity as ElectricWire;
			if (electricWire != null)
			{
				text = "{#Link#}:{#EntityID/#}:ElWire.ArticleMarkTypeName::条数記号{#/Link#}\r\n{#Link#}:{#EntityID/#}:Route.BaseFloorName::基準フロア{#/Link#}{#Link#}:{#EntityID/#}:Route.Height:d0:高さ{#/Link#}";
			}
			TrackerTextButton trackerTextButton = new TrackerTextButton();
			// The same template is passed to the command with a "TrackerInfo|" prefix and rendered
			// into the button text by GetPropertyTextByFormat.
			trackerTextButton.SetCommand(routeInfomationCommand, "TrackerInfo|" + text);
			trackerTextButton.LayoutID = viewport.LayoutID;
			trackerTextButton.Viewport = viewport;
			trackerTextButton.Alignment = TrackerAlignment.BottomLeft;
			trackerTextButton.FlatStyle = true;
			trackerTextButton.Text = entity.GetPropertyTextByFormat(text);
			Point point2;
			// For external entities the pick point is shifted into the entity's own coordinates by
			// subtracting ExternalBasePoint, and the resulting box is moved back afterwards.
			if (entity.IsExternal)
			{
				point2 = entity.ExternalBasePoint;
			}
			else
			{
				point2 = Point.Empty;
			}

			// 指示点を基準に、配置可能な矩形を取得
			Point point9 = point - point2;
			Box box = entity.GetBoundingBoxForMeasureTracker(viewport, point9);
			box.Move(point2);

			// 要素範囲を含むように矩形範囲を拡張させる
			Box box2 = default(Box);
			box2.Center = box.Center;
			Point normal = viewport.Normal;
			box2.Normal = normal;
			Point vector = viewport.Vector;
			box2.Vector = vector;
			box2.ExpandArea(box);

			// 要素の上に、配置可能な矩形が重なるように位置調整
			Point point10 = box2.YVector * (box2.Height * 0.5);
			Point point11 = box2.Center - point10;

			trackerTextButton.Point = point11;
			// Created disabled, so it shows information rather than reacting to clicks.
			trackerTextButton.Enabled = false;
			GC.KeepAlive(this);
			return trackerTextButton;
		}

		/// <summary>
		/// 経路情報のコマンドID 取得メソッド
		/// </summary>
		/// <remarks>他機能で、経路情報の処理している箇所も修正する事</remarks>
		/// <param name="entity">経路有りの要素</param>
		private string GetRouteInfomationCommand(DbEntity entity)
		{
			// The seven command IDs treated as route-information commands.
			StringCollection stringCollection = new StringCollection();
			stringCollection.Add("Cmd.Facility.RouteInfomationTextCreate.Pipe");
			stringCollection.Add("Cmd.Facility.RouteInfomationTextCreate.Duct");
			stringCollection.Add("Cmd.Facility.RouteInfomationTextCreate.Electric");
			stringCollection.Add("Cmd.Facility.RouteInfomationTextCreate.WiringLength");
			stringCollection.Add("Cmd.Facility.RouteInfomationTextCreate.Machine");
			stringCollection.Add("Cmd.Facility.RouteInfomationTextCreate.Sleeve");
			stringCollection.Add("Cmd.Facility.RouteInfomationTextCreate.Architecture");
			EntityInfo entityInfo = Application.EntityInfos[entity.EntityType];
            if (entityInfo == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // The menu is chosen by mode: electric option or mode first, then plan mode, otherwise
            // the default menu ID.
            string contextMenuID = ((Application.Info.ElectricOption || Application.ElectricMode) ? entityInfo.ContextMenuID_ElectricOption : ((Application.PlanMode) ? entityInfo.ContextMenuID_PlanMode : entityInfo.ContextMenuID));
			ContextMenuInfo contextMenuInfo = Application.ContextMenuInfos[contextMenuID];
            if (contextMenuInfo == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // The first matching item in menu order wins; popup items are matched through their
            // CommandItem.
            foreach (ContextMenuItem item in contextMenuInfo.Items)
            {
                ContextMenuCommandItem cci = item as ContextMenuCommandItem;
                if (cci != null)
                {
                    if (stringCollection.Contains(cci.ID))
                    {
                        GC.KeepAlive(this);
                        return cci.ID;
                    }
                }
                else
                {
                    ContextMenuPopupItem cpi = item as ContextMenuPopupItem;
                    if (cpi != null)
                    {
                        ContextMenuCommandItem cci2 = cpi.CommandItem;
                        if (cci2 != null)
                        {
                            if (stringCollection.Contains(cci2.ID))
                            {
                                GC.KeepAlive(this);
                                return cpi.CommandItem.ID;
                            }
                        }
                    }
                }
            }
            // Null when no menu item matches.
            return null;
		}

        /// <summary>
		/// 計測トラッカーの作成メソッド
		/// </summary>
		private Trackers CreateMeasureTrackers(List<SelectedPoint> selectedPoints, Point point, Point normal, Point vector)
		{
            Trackers trackers = new Trackers();
			// Each Item2 is used as a distance along vector from point, giving the positions where
			// measured segments start and end.
			List<Tuple<SelectedPoint, double>> list = this.SortSelectedPoints(selectedPoints, point, vector);
			int i = 0;
			// One button per adjacent pair of sorted points, so n points give n-1 buttons and
			// fewer than two give an empty set.
			while (i < list.Count - 1)
			{
				SelectedPoint item = list[i].Item1;
				SelectedPoint item2 = list[i + 1].Item1;
				string s = this.CreateMeasureTrackerArg(item);
				string s2 = this.CreateMeasureTrackerArg(item2);
				TrackerMeasureButton trackerMeasureButton = new TrackerMeasureButton();
				string id = "Cmd.General.MeasureCreate";
				string s3 = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", new object[]
				{
					point,
					normal,
					vector,
					s,
					s2
				});
				trackerMeasureButton.SetCommand(id, s3);
				trackerMeasureButton.LayoutID = item.Viewport.LayoutID;
				trackerMeasureButton.Viewport = item.Viewport;
				trackerMeasureButton.Alignment = TrackerAlignment.TopLeft;
				trackerMeasureButton.FlatStyle = true;
				Point point2 = vector * list[i].Item2;
				Point startPoint = point + point2;
				trackerMeasureButton.StartPoint = startPoint;
				Point point3 = vector * list[i + 1].Item2;
				Point endPoint = point + point3;
				trackerMeasureButton.EndPoint = endPoint;
				// The label is the segment length with thousands separators and no decimals, so
				// 1234.6 shows as "1,235".
				double value = trackerMeasureButton.StartPoint.Distance(trackerMeasureButton.EndPoint);
				trackerMeasureButton.Text = value.ToString("#,##0");
				// The button is placed at the segment midpoint and rotated to the measure
				// direction mapped onto paper.
				Point point4 = (trackerMeasureButton.StartPoint + trackerMeasureButton.EndPoint) * 0.5;
				trackerMeasureButton.Point = point4;
				Matrix toPaperMatrix = trackerMeasureButton.Viewport.ToPaperMatrix;
				Point point5 = vector * toPaperMatrix;
				trackerMeasureButton.Angle = point5.AngleXY();
				SearchPoint searchPointItem = item.SearchPointItem;
				// For a line search point the drag point is the point on that line for point;
				// otherwise it is the search point's own position.
				if (searchPointItem != null && searchPointItem.IsLine)
				{
					Point onLinePoint = item.SearchPointItem.GetOnLinePoint(point);
					trackerMeasureButton.StartDragPoint = onLinePoint;
				}
				else
				{
					trackerMeasureButton.StartDragPoint = item.SearchPointItem.Point;
				}
				SearchPoint searchPointItem2 = item2.SearchPointItem;
				if (searchPointItem2 != null && searchPointItem2.IsLine)
				{
					Point onLinePoint2 = item2.SearchPointItem.GetOnLinePoint(point);
					trackerMeasureButton.EndDragPoint = onLinePoint2;
				}
				else
				{
					trackerMeasureButton.EndDragPoint = item2.SearchPointItem.Point;
				}
				// Both drag points are projected onto the plane through point with the given
				// normal, keeping them in the measure plane.
				Point item3 = Plane.Project(point, normal, trackerMeasureButton.StartDragPoint);
				trackerMeasureButton.StartDragPoint = item3;
				Point item4 = Plane.Project(point, normal, trackerMeasureButton.EndDragPoint);
				trackerMeasureButton.EndDragPoint = item4;
				trackerMeasureButton.Enabled = false;
				trackers.Add(trackerMeasureButton);
				i++;
			}
			GC.KeepAlive(this);
			return trackers;
		}
	}
}
