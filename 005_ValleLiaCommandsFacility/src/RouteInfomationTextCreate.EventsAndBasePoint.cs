/*
 * Lets a user place route information text on selected route entities, with live previews while
 * they do. Panel events save and restore the text alignment for each format number and then redraw
 * the preview. Helpers find the base point on the first selected route by projecting the picked
 * point into the viewport's plane and mapping it onto the route line or frame arc. They also
 * record an existing text's leadline as a ratio and offsets so it can be rebuilt after the route
 * moves. A tracker lets the user swap the reference entity. State is shared through selectEntity,
 * selectTextPoint, linkEntities, leadlineEntityID, rubberItem, changeLeadlineEntityTracker and
 * entity/entityDict.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Commands.Fabricate;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Arc = ValleLia.Math.Arc;
using Circle = ValleLia.Math.Circle;
using Line = ValleLia.Math.Line;
using Plane = ValleLia.Math.Plane;
using Text = ValleLia.Drawing.Text;

namespace ValleLia.Commands.Facility
{
	public partial class RouteInfomationTextCreate : Command
	{
		#region Events

		/// <summary>
		/// Saves the current placement under prevFormatNo before loading the placement for the new
		/// format, so each format keeps its own alignment. prevFormatNo must not be overwritten
		/// until after the save. The four fabricate and cell number command types skip both steps.
		/// </summary>
		private void FormatChanged(object sender, EventArgs e)
		{
			// Decoration is switched off whenever the content format contains a refrigerant size
			// name in a circle.
			if (this.panelStyle != null)
				this.panelStyle.EnabledDecoration = !ValleLia.Entities.Facility.RouteInfomationText.ContainsRefrigerantSizeNameInCircle(this.panelContent.StringFormat);

			switch (this.commandType) {
				case CommandTypes.FabricateNumber:
				case CommandTypes.FabricateNumberDuct:
				case CommandTypes.CellNumber:
				case CommandTypes.FabricateNumberSpiralDuct:
					break;
				default:
					// Format number -1 has its own "not found" alignment slot, separate from the
					// numbered formats.
					if (this.prevFormatNo == -1)
						RouteInformationSettings.SetNotFoundAlignment(this.formatType, this.panelFormat.Placement.ToString());
					else
						RouteInformationSettings.SetAlignment(this.formatType, this.prevFormatNo, this.panelFormat.Placement.ToString(), false);
					if (this.panelContent.FormatNo == -1) {
						this.panelFormat.Placement = RouteInformationSettings.GetNotFoundAlignment(this.formatType).ToEnum<Text.Alignment>();
					} else {
						this.panelFormat.Placement = RouteInformationSettings.GetAlignment(this.formatType, this.panelContent.FormatNo).ToEnum<Text.Alignment>();
					}
					this.prevFormatNo = this.panelContent.FormatNo;
					// The Center preview is redrawn at the entity step or when no step is active.
					// At the text point step the text is rebuilt once a point exists, and with
					// zero points only for Leadline2, Route or Free.
					if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center && (this.SelectItem == this.selectEntity || this.SelectItem == null))
						this.DisplayCenterRubber();
					else if (this.SelectItem == this.selectTextPoint)
					{
						if (this.selectTextPoint.Count >= 1)
							this.UpdateTextEntity();
						else if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2
								 || this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route
								 || this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free)
							this.UpdateTextEntity();
					}
					break;
			}
		}

		/// <summary>
		/// Number-type formats go through the fabricate rubber path. The other branch works like
		/// FormatChanged, except that the Center preview is only redrawn at the entity step, not
		/// when SelectItem is null.
		/// </summary>
		private void TextChanged(object sender, EventArgs e)
		{
			if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
			{
				// If no leadline entity has been chosen yet, the first linked entity becomes it,
				// so the rebuilt preview has a reference.
				if (this.leadlineEntityID == null && this.linkEntities != null && this.linkEntities.Count > 0)
				{
					this.leadlineEntityID = this.linkEntities[0].EntityKey;
				}
				this.UpdateFabricateRubberRouteInfomationText(true);
			}
			else
			{
				if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center && this.SelectItem == this.selectEntity)
					this.DisplayCenterRubber();
				else if (this.SelectItem == this.selectTextPoint)
				{
					if (this.selectTextPoint.Count >= 1)
						this.UpdateTextEntity();
					else if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2
							 || this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route
							 || this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free)
						this.UpdateTextEntity();
				}
			}
		}

		/// <summary>
		/// Each blink partition option handler just rebuilds the text entity with the new setting.
		/// </summary>
		private void BlinkPartitionColumnDisplayChanged(object sender, EventArgs e)
		{
			this.UpdateTextEntity();
		}

		private void BlinkPartitionReverseChanged(object sender, EventArgs e)
		{
			this.UpdateTextEntity();
		}

		private void BlinkPartitionColumnNumberChanged(object sender, EventArgs e)
		{
			this.UpdateTextEntity();
		}

		private void BlinkPartitionKeepTextVectorChanged(object sender, EventArgs e)
		{
			this.UpdateTextEntity();
		}

		#endregion

		#region Common

		/// <summary>
		/// The style panel's choice wins. Without a panel, CircuitNumber and BlinkPartition fall
		/// back to Free and every other command type to Route.
		/// </summary>
		private RouteInfomationTextCreateStylePanel.RadioTypeFlags GetRadioType()
		{
			if (this.panelStyle != null)
				return this.panelStyle.RadioType;

			switch (this.commandType)
			{
				case CommandTypes.CircuitNumber:
				case CommandTypes.BlinkPartition:
					return RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free;
			}

			return RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route;
		}

		/// <summary>
		/// Sets the text point panel's angle rules from the first linked entity. Runs only when the
		/// panel exists and something is selected.
		/// </summary>
		private void ReviceSelectTextPointPanel()
		{
			if (this.selectTextPoint.Panel != null && this.selectEntity.TotalCount != 0)
			{
				List<DbEntity> entities = this.linkEntities;
				if (entities != null && entities.Count != 0)
				{
					DbEntity ent = null;
					using (List<DbEntity>.Enumerator enumerator = this.linkEntities.GetEnumerator())
					{
						if (enumerator.MoveNext())
							ent = (DbEntity)enumerator.Current;
					}
					Entity e = ent as Entity;

					var forRouteInfo = GetIRoute(e);
					// Leadline2 on an entity whose GetIRoute is null locks the angle to the style
					// panel angle in 180-degree steps and sets angleForceMode. Every other case
					// frees the angle at 15-degree steps.
					if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2 && e != null && forRouteInfo == null)
					{
						var ir = e as IRouteInfomation;
						if (ir != null)
						{
							// The snap base is the entity's route information base point shifted
							// by its external base point. It is only set when the entity
							// implements IRouteInfomation.
							var bp = e.ExternalBasePoint;
							var position = ir.GetRouteInfomationBasePoint(this.IsUseConnectCenter()) + bp;
							this.selectTextPoint.SetBasePoint(position);
						}
						var panel = this.panelStyle;
						this.selectTextPoint.Panel.BaseAngle = panel.Angle;
						this.selectTextPoint.Panel.EnabledBaseAngle = true;
						this.selectTextPoint.Panel.AnglePitch = "180";
						this.angleForceMode = true;
					}
					else
					{
						this.selectTextPoint.Panel.BaseAngle = 0;
						this.selectTextPoint.Panel.EnabledBaseAngle = false;
						this.selectTextPoint.Panel.AnglePitch = "15";
						this.angleForceMode = false;
					}
				}
			}
		}

		/// <summary>
		/// Steps back from text point picking to entity picking. Does nothing once ObjectStart is
		/// set.
		/// </summary>
		private void BackwardToSelectEntity()
		{
			if (!this.ObjectStart)
			{
				if (this.SelectItem == this.selectTextPoint)
				{
					this.selectTextPoint.SetBasePoint();
					this.SelectItem = this.selectEntity;
					// In one-on-one mode the chosen entity is cleared too, so the user starts the
					// pick again.
					if (this.IsOneOnOneInfomation())
                    {
						this.selectEntity.Clear();
						this.leadlineEntityID = null;
                    }
					this.rubberItem.Clear();
					this.rubberItem.Visible = false;
					// The change reference tracker belongs to the text point step, so it is
					// removed when stepping back.
					Tracker tracker = this.changeLeadlineEntityTracker;
					if (tracker != null)
					{
						this.RemoveTracker(tracker);
						this.changeLeadlineEntityTracker = null;
					}
				}
			}
		}

		/// <summary>
		/// Cancels pending entity updates and drops the preview entity before stepping back and
		/// clearing the selection. The prompt is then reset.
		/// </summary>
		private void AllReset()
		{
			this.CancelUpdateEntities();
			this.entity = null;
			this.entityDict = null;
			if (this.SelectItem == this.selectTextPoint)
			{
				this.BackwardToSelectEntity();
			}
			this.selectEntity.Clear();
			this.leadlineEntityID = null;
			// The multi-select prompt also tells the user to confirm from the right-click menu,
			// because picking does not end on its own.
			if (this.IsMultiSelect())
			{
				this.OperationMessage = string.Format("{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。", this.routeInfoName, this.targetName);
			}
			else
			{
				this.OperationMessage = string.Format("{0}を記入する{1}を選択します", this.routeInfoName, this.targetName);
			}
		}

		private bool IsMultiSelect()
		{
			// When the fabricate approach panel exists it decides alone. The style panel is then
			// not consulted.
			if (this.panelFabricateApproach != null)
			{
				if (this.panelFabricateApproach.MultipleSelectMode)
					return true;
			}
			else
			{
				var panel = this.panelStyle;
				if (panel != null)
				{
					if (panel.IsMultiSelect())
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Marks the base point on the first selected entity with a cross. Nothing is drawn when
		/// GetBasePoint returns false.
		/// </summary>
		private void SetPointRubber(SelectedPoint p)
		{
			DbEntity ent = null;
			List<DbEntity> entities = this.GetEntities(this.selectEntity);
			if (entities != null && entities.Count != 0)
			{
				using (List<DbEntity>.Enumerator enumerator = entities.GetEnumerator())
				{
					if (enumerator.MoveNext())
						ent = (DbEntity)enumerator.Current;
				}
			}

			Point basePoint = new Point();
			if (this.GetBasePoint(ent, p, ref basePoint))
			{
				Primitives.Point mark = new Primitives.Point();
				mark.PenColor = 7;
				mark.PenPattern = 1;
				mark.PenWidth = 1;
				mark.Type = PointMark.Type.Cross;
				Viewport viewport = p.Viewport;
				// A pick made through a viewport gives a model point, which PointToPaper converts
				// so the mark is drawn on the layout.
				if (viewport != null)
				{
					Point projectedPoint = viewport.PointToPaper(basePoint);
					mark.Location = projectedPoint;
				}
				else
				{
					mark.Location = basePoint;
				}
				this.rubberItem.Add(mark);
				this.rubberItem.LayoutID = p.Layout.ID;
				this.rubberItem.Visible = true;
			}
		}

		/// <summary>
		/// Returns true only when the entity implements IRouteInfomation and GetIRoute also yields
		/// a route. lpBase is the route information base point plus the external base point.
		/// </summary>
		private bool GetBasePoint(DbEntity ent, SelectedPoint p, ref Point basePoint)
		{
			Point prev = p.Point;

			var forRouteInfo = GetIRoute(ent);
			var route = ent as IRouteInfomation;
			if (route != null)
			{
				Point p2 = new Point(); ;
				Point p1 = new Point(); ;
				var lpBasePoint = ent.ExternalBasePoint;
				var lpBase = route.GetRouteInfomationBasePoint(this.IsUseConnectCenter()) + lpBasePoint;
				// The pick and the route ends are flattened onto the plane through lpBase that
				// faces the viewer. p2 is the start and p1 is the end.
				if (p.Viewport != null)
				{
					var v = p.Viewport.Normal;
					prev = Plane.Project(lpBase, v, p.Point);

					if (forRouteInfo != null)
					{
						var startPointBP = ent.ExternalBasePoint;
						var startP = forRouteInfo.StartPoint + startPointBP;
						var v1 = p.Viewport.Normal;
						p2 = Plane.Project(lpBase, v1, startP);
						var endPointBP = ent.ExternalBasePoint;
						var endP = forRouteInfo.EndPoint + endPointBP;
						var v2 = p.Viewport.Normal;
						p1 = Plane.Project(lpBase, v2, endP);
					}
				}
				if (forRouteInfo != null)
				{
					var v = p.Viewport.Normal;
					var v12 = p1.Subtract(p2);
					// If the projected segment is parallel to the view normal, the route is seen
					// end-on and lpBase is used.
					if (!v12.IsParallel(v))
					{
						Arc frame = new Arc();
						// For a frame route the point is projected onto a circle rebuilt from the
						// arc, moved by the external base point.
						if (this.GetFrameRouteArc(ent, ref frame))
						{
							var frameBP = ent.ExternalBasePoint;
							var framePosition = frame.Center + frameBP;
							var circle = new Circle();
							circle.Center = framePosition;
							circle.Radius = frame.Radius;
							circle.Vector = frame.Vector;
							circle.Normal = frame.Normal;
							basePoint = circle.Project(prev);
						}
						else
						{
							// The ratio is measured on the projected segment but applied to the
							// unprojected 3D ends, so the result lies on the real route. Example:
							// start (0,0,0), end (100,0,50), ratio 0.25 gives (25,0,12.5) plus the
							// external base point.
							var projectedBasePoint = Line.Project(p2, p1, prev);
							basePoint = projectedBasePoint;
							var projectRatio = Line.GetProjectInterpolater(p2, p1, basePoint);
							var startAgainBP = ent.ExternalBasePoint;
							var startAgain = forRouteInfo.EndPoint + startAgainBP;
							var originBP = ent.ExternalBasePoint;
							var origin = Line.Lerp(forRouteInfo.StartPoint + originBP, startAgain,
								projectRatio);
							basePoint = origin;
						}
					}
					else
					{
						basePoint = lpBase;
					}
					return true;
				}
			}
			return false;

		}
		/// <summary>
		/// Uses the first selected entity and returns false when nothing is selected.
		/// </summary>
		private bool GetBasePoint(SelectedPoint p, ref Point basePoint)
		{
			DbEntity ent = null;
			List<DbEntity> entities = this.GetEntities(this.selectEntity);
			if (entities != null && entities.Count != 0)
			{
				using (List<DbEntity>.Enumerator enumerator = entities.GetEnumerator())
				{
					if (enumerator.MoveNext())
						ent = (DbEntity)enumerator.Current;
				}
				return this.GetBasePoint(ent, p, ref basePoint);
			}
			return false;
		}

		/// <summary>
		/// Records an existing text's leadline relative to its route so the adjust methods can
		/// rebuild it. LeadlinePoint is BasePoint plus LeadLineOffset.
		/// </summary>
		private BaseRTextInfo GetBaseRouteInformationTextInfo(Entities.Facility.RouteInfomationText text, DbEntity ent, SelectedPoint p1)
		{
			BaseRTextInfo baseinfo = new BaseRTextInfo();
			baseinfo.ToLeadlineVector = text.LeadLineOffset;
			var bp = text.LeadLineOffset;
			var position = text.BasePoint + bp;
			baseinfo.LeadlinePoint = position;
			var forRouteInfo = GetIRoute(ent);
			if (forRouteInfo != null)
			{
				var startP = forRouteInfo.StartPoint + ent.ExternalBasePoint;
				var endP = forRouteInfo.EndPoint + ent.ExternalBasePoint;
				var pt = baseinfo.LeadlinePoint;

				// The ratio is measured in the viewport's transformed XY, matching what the user
				// sees. Entities without a route get 0.5.
				startP *= p1.Viewport.TransformMatrix;
				endP *= p1.Viewport.TransformMatrix;
				pt *= p1.Viewport.TransformMatrix;
				if (startP.IsNearXY(endP))
				{
					//ただし、「始点＝終点」で垂直な線の場合、Lineクラスで算出る補間比率が0.5ではなく1になってしまうので、
					//垂直な線の場合は、0.5で固定する。
					baseinfo.LeadlineRatio = 0.5;
				}
				else
				{
					baseinfo.LeadlineRatio = Line.GetProjectInterpolaterXY(startP, endP, pt);
				}
			}
			else
			{
				baseinfo.LeadlineRatio = 0.5;
			}
			// For a polyline text, LeadlineVector runs from the leadline point to the first line
			// point. Otherwise it is Offset minus LeadLineOffset.
			if (text.Polyline)
			{
				var position1 = text.LeadLineOffset;
				var position2 = text.BasePoint + position1;
				var vecToLine = text.LinePoints[0] - position2;
				baseinfo.LeadlineVector = vecToLine;
			}
			else
			{
				var position1 = text.LeadLineOffset;
				var vecToLeadline = text.Offset - position1;
				baseinfo.LeadlineVector = vecToLeadline;
			}
			return baseinfo;
		}

		/// <summary>
		/// Finds the new anchor tpos on the entity, then moves p1, p2, the leadline points and arg
		/// together. Only IRouteInfomation entities are handled.
		/// </summary>
		private void AdjustByBaseRouteInformationTextInfoCore(BaseRTextInfo baseinfo, DbEntity ent, SelectedPoint p1, PointArray leadLinePoints, SelectedPoint p2, LeadlineWithAngleArg arg)
		{
			Point position;
			var route = ent as IRouteInfomation;
			if (route != null)
			{
				var bp = ent.ExternalBasePoint;
				var basePoint = route.GetRouteInfomationBasePoint(this.IsUseConnectCenter()) + bp;
				var v = p1.Viewport.Normal;
				var p = new Plane(basePoint, v);
				Point tpos;
				if (this.GetIRoute(ent) != null)
				{
					//分割しているダクトならば、分割した際の記録点情報で計算する
					var d = baseinfo.LeadlineRatio;
					// The ratio is clamped to 0..1 before building the parameter key. Example: a
					// ratio of 1.3 becomes 1 and reads the parameter "OnLine[1]".
					d = System.Math.Max(d, 0);
					d = System.Math.Min(d, 1);
					string value = null;
					ent.GetParameter(string.Format("OnLine[{0}]", d), ref value);
					if (!string.IsNullOrEmpty(value))
					{
						tpos = Point.Parse(value);
					}
					else
					{
						// If no recorded point exists, the anchor is the route base point plus
						// ToLeadlineVector.
						tpos = route.GetRouteInfomationBasePoint(this.IsUseConnectCenter()) + baseinfo.ToLeadlineVector;
					}
				}
				else
				{
					tpos = route.GetRouteInfomationBasePoint(this.IsUseConnectCenter()) + baseinfo.ToLeadlineVector;
				}
				var externalBasePoint = ent.ExternalBasePoint;
				tpos += externalBasePoint;
				if (p2 != null)
				{
					p1.Point = tpos;
					// With two or more text points, p2 keeps its old offset from the leadline
					// point. Otherwise p2 is set to the anchor plus LeadlineVector.
					if (this.selectTextPoint.Count >= 2)
					{
						var lpBase = p2.Point - baseinfo.LeadlinePoint;
						var p2_ = p1.Point + lpBase;
						p2.Point = p2_;
					}
					else
					{
						var p2_ = tpos + baseinfo.LeadlineVector;
						p2.Point = p2_;
					}
				}
				else
				{
					position = tpos + baseinfo.LeadlineVector;
					p1.Point = position;
				}
				if (leadLinePoints != null && leadLinePoints.Count > 0)
				{
					// Every extra point is moved by the same delta as the anchor. Example: old
					// leadline point (10,0,0) and tpos (15,5,0) shift each point by (5,5,0).
					var d = tpos - baseinfo.LeadlinePoint;
					for (int i = 0; i < leadLinePoints.Count; i++)
						leadLinePoints[i] += d;
				}
				if (arg != null)
				{
					var d = tpos - baseinfo.LeadlinePoint;
					arg.Points += d;
					arg.TextPoint.Point += d;
				}
			}
		}

		private void AdjustByBaseRouteInformationTextInfo(BaseRTextInfo baseinfo, DbEntity ent, SelectedPoint p1, PointArray leadLinePoints, SelectedPoint p2)
		{
			this.AdjustByBaseRouteInformationTextInfoCore(baseinfo, ent, p1, leadLinePoints, p2, null);
		}

		/// <summary>
		/// Only p1 is moved, to the anchor plus LeadlineVector.
		/// </summary>
		private void AdjustByBaseRouteInformationTextInfoWithAngle(BaseRTextInfo baseinfo, DbEntity ent, SelectedPoint p1)
		{
			this.AdjustByBaseRouteInformationTextInfoCore(baseinfo, ent, p1, null, null, null);
		}


		/// <summary>
		/// p1 is moved, and the angle argument's points and text point get the anchor's delta.
		/// </summary>
		private void AdjustByBaseRouteInformationTextInfoWithAngle(BaseRTextInfo baseinfo, DbEntity ent, SelectedPoint p1, LeadlineWithAngleArg arg)
		{
			this.AdjustByBaseRouteInformationTextInfoCore(baseinfo, ent, p1, null, null, arg);
		}

		private void ShowChangeBasePointTracker()
		{
			// The tracker only appears when there are at least two linked entities, so there is a
			// choice to make. It uses the first one, and only if it is still in the selection
			// under the same ExternalID and ID.
			if (this.linkEntities != null && this.linkEntities.Count > 1)
			{
				DbEntity ent = null;
				using (List<DbEntity>.Enumerator enumerator = this.linkEntities.GetEnumerator())
				{
					if (enumerator.MoveNext())
						ent = (DbEntity)enumerator.Current;
				}
				var selectedEntity = this.selectEntity.Find(ent.ExternalID, ent.ID);
				if (selectedEntity == null)
				{
					// nop.
				}
				else
				{
					var e = ent as Entity;
					if (e != null)
					{
						var bp = new Point();
						var path = e as IRouteInfomation;
						if (path != null)
						{
							bp = path.GetRouteInfomationBasePoint(this.IsUseConnectCenter());

						}
						else
						{
							bp = e.BasePoint;
						}
						var bpext = ent.ExternalBasePoint;
						bp += bpext;
						this.CreateChangeBasePointTracker(selectedEntity.Layout.ID, selectedEntity.Viewport, bp);
					}
				}
			}
		}
		/// <summary>
		/// Creates at most one tracker. If one already exists the call does nothing and keeps its
		/// old position.
		/// </summary>
		private void CreateChangeBasePointTracker(uint layoutID, Viewport viewport, Point basepoint)
		{
			if (this.changeLeadlineEntityTracker == null)
			{
				Tracker tracker = new Tracker();
				tracker.Type = ValleLia.Drawing.TrackerType.Rubber;
				tracker.ClientColorNo = ValleLia.Tools.SystemColorNo.Tracker;
				tracker.Name = "ModifyPoint";
				tracker.LayoutID = layoutID;
				tracker.Viewport = viewport;
				tracker.Point = basepoint;
				tracker.ToolTipText = "基準要素を変更します。";
				tracker.Clicked += new TrackerEventHandler(this.ChangeTrackerClicked);

				this.AddTracker(tracker);
				this.changeLeadlineEntityTracker = tracker;
			}
		}

		/// <summary>
		/// Clears the preview and the tracker, then starts a StartSpuit pick named
		/// ChangeLeadlineEntity so the user can choose a new reference entity.
		/// </summary>
		private void ChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			this.rubberItem.Clear();
			this.rubberItem.Visible = false;
			Tracker tracker1 = this.changeLeadlineEntityTracker;
			if (tracker1 != null)
			{
				this.RemoveTracker(tracker1);
				this.changeLeadlineEntityTracker = null;
			}
			this.CancelUpdateEntities();
			this.entity = null;
			this.entityDict = null;
			if (this.linkEntities != null)
			{
				this.StartSpuit("ChangeLeadlineEntity", "基準要素を選択してください。", "SelectEntity", false);
			}
		}

		/// <summary>
		/// ダクトの見かけ上の補間比率を取得する。
		/// 
		/// 折れ曲がったダクトの場合は、ダクトの折れ曲がった部分に記入する場合に、ダクトの定義方向の途中にマウスを置いても
		/// ダクトの定義方向の始点側に文字が記入されてしまうため、
		/// 表示している見た目の補間比率で位置合わせする
		/// </summary>
		private double GetSeemingInterpolater(Viewport viewport, Entity entity, Point point)
		{
			double? inp = null;
			Point ep1;
			Point ep2;
			Point ep;
			// Projects the pick, the entity base point and both route ends onto the
			// viewport-facing plane through the base point. The ratio is taken on the projected
			// start-to-end line. It stays 0.5 when there is no route, the ends appear to coincide,
			// or the route has a frame arc.
			var route = GetIRoute(entity);
			if (route != null)
			{
				var route2 = entity as IRouteInfomation;
				if (route2 != null)
				{
					var bp2 = route2.GetRouteInfomationBasePoint(this.IsUseConnectCenter());
					ep = bp2;
				}
				else
				{
					ep = entity.BasePoint;
				}
				var lbBasePoint = ((DbEntity)entity).ExternalBasePoint;
				ep += lbBasePoint;
				var v = viewport.Normal;
				var plane = new Plane(ep, v);
				ep = plane.Project(point);
				var ep1BasePoint = ((DbEntity)entity).ExternalBasePoint;
				var ep2BasePoint = ((DbEntity)entity).ExternalBasePoint;
				ep2 = plane.Project(route.StartPoint + ep2BasePoint);
				ep1 = plane.Project(route.EndPoint + ep1BasePoint);
				//見た目が始点終点が同じに見える時は、LOD表示中で、ダクトを見る角度は真上から、ダクトの定義方向を見る角度が真上で一致していることを意味する。
				//この場合、無理に投影して、xとyが0になり高速なIsNearのチェックをすり抜けてしまう場合があるので、ここでのチェックは別に行う。
				if (!ep2.IsNear(ep1))
				{
					//フレームダクトではない場合のみ、
					Arc arc = new Arc();
					if (!this.GetFrameRouteArc(entity, ref arc))
					{
						//線分を投影した至近点で補間比率を算出
						var ppos = Line.Project(ep2, ep1, ep);
						inp = Line.GetProjectInterpolater(ep2, ep1, ppos);
					}
				}
			}
			if (!inp.HasValue) inp = 0.5;
			return (double)inp;
		}

		/// <summary>
		/// 見かけ上のダクトの補間比率から、ダクトの描画に使用する空間からの座標値を再計算する。
		/// </summary>
		private Point GetPointBySeemingInterpolater(Entity entity, double inp)
		{
			// Turns a ratio back into a model point by interpolating the unprojected route ends.
			// Example: ratio 0.5, start (0,0,0), end (200,0,100) gives (100,0,50) plus the
			// external base point. Non-route entities use their base point.
			Point bp = new Point();
			var route = GetIRoute(entity);
			if (route != null)
			{
				var route2 = route;
				Point ep = route2.EndPoint;
				bp = Line.Lerp(route2.StartPoint, ep, inp);
			}
			else
			{
				var ir = entity as IRouteInfomation;
				if (ir != null)
				{
					bp = ir.GetRouteInfomationBasePoint(this.IsUseConnectCenter());

				}
				else
				{
					bp = entity.BasePoint;
				}
			}
			var exPoint = ((DbEntity)entity).ExternalBasePoint;
			bp += exPoint;
			return bp;
		}

		/// <summary>
		/// On the first call it links the text, creates a new textInfo with the offset from
		/// rtext.BasePoint and the seeming ratio, and returns it. Later calls need that textInfo to
		/// link other entities at the same ratio.
		/// </summary>
		private NumberTypeBaseRouteTextInfo SetRouteLinkForRoute(SelectedPoint p1, Entity entity, Entities.Facility.RouteInfomationText rtext, bool bFirst, NumberTypeBaseRouteTextInfo textInfo)
		{
			if (bFirst)
			{
				var base1 = new Point();
				// Free links at the entity's own base point plus its external base point. Other
				// modes link at the picked point.
				if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free)
				{
					var entRoute = entity as IRouteInfomation;
					if (entRoute != null)
					{
						base1 = entRoute.GetRouteInfomationBasePoint(this.IsUseConnectCenter());

					}
					else
					{
						base1 = entity.BasePoint;
					}
					var bp = ((DbEntity)entity).ExternalBasePoint;
					base1 += bp;
				}
				else
				{
					base1 = p1.Point;
				}

				rtext.SetRouteLink(((DbEntity)entity).ExternalID, ((DbEntity)entity).ID, base1);
				textInfo = new NumberTypeBaseRouteTextInfo();
				// rtext.BasePoint is read after SetRouteLink, so the offset is measured from the
				// newly linked base.
				var offset = p1.Point - rtext.BasePoint;
				textInfo.SetOffset(p1.Viewport, offset);
				// フレームダクトは例外であるが、ルートタグの補間比率はX,Y平面における見かけ上の補間比率で算出してみる
				textInfo.RouteInp = this.GetSeemingInterpolater(p1.Viewport, entity, base1);
			}
			else
			{
				var basePoint = this.GetPointBySeemingInterpolater(entity, textInfo.RouteInp);
				rtext.SetRouteLink(((DbEntity)entity).ExternalID, ((DbEntity)entity).ID, basePoint);
			}
			return textInfo;
		}

		/// <summary>
		/// The first text takes its offset from the pick. Later texts use the stored offset vector
		/// from their base point (Free) or the point at the stored ratio on their own entity.
		/// </summary>
		private void SetOffsetForNumberTypeRouteText(SelectedPoint p1, Entity entity, Entities.Facility.RouteInfomationText rtext, bool bFirst, NumberTypeBaseRouteTextInfo textInfo)
		{
			if (bFirst)
			{
				rtext.SetOffset(p1.Point);
			}
			else
			{
				if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free)
				{
					var offsetVector = textInfo.GetOffset();
					var offsetPoint = rtext.BasePoint + offsetVector;
					rtext.SetOffset(offsetPoint);
				}
				else
				{
					var offsetPoint = this.GetPointBySeemingInterpolater(entity, textInfo.RouteInp);
					rtext.SetOffset(offsetPoint);
				}
			}
		}

		/// <summary>
		/// Does nothing when linkEntities is null. Otherwise it clears the pending preview, and
		/// with updateSelectEntities also drops the tracker before linkEntities is refreshed from
		/// the selection.
		/// </summary>
		private void UpdateFabricateRubberRouteInfomationText(bool updateSelectEntities)
		{
			if (this.linkEntities != null)
			{
				this.CancelUpdateEntities();
				this.entity = null;
				this.entityDict = null;
				this.rubberItem.Clear();
				this.rubberItem.Visible = false;
				if (updateSelectEntities) {
					var tracker = this.changeLeadlineEntityTracker;
					if (tracker != null) {
						this.RemoveTracker(tracker);
						this.changeLeadlineEntityTracker = null;
					}
				}

				if (this.SelectItem == this.selectTextPoint)
				{
					if (updateSelectEntities)
					{
						this.linkEntities = this.GetEntities(this.selectEntity);

						// The change reference tracker is only offered before any text point is
						// picked.
						if (this.selectTextPoint.Count == 0)
							this.ShowChangeBasePointTracker();
					}
					this.RepeatTemp();
				}
				else
				{
					if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center)
					{
						this.DisplayCenterRubber(updateSelectEntities);
					}
				}
			}
		}


		/// <summary>
		/// Route entities always count. Nipples count only for FabricateNumber and only when pipe
		/// fabricate is enabled on them.
		/// </summary>
		private bool IsFabricateRoute(Entities.Facility.FacilityEntity fent)
        {
			if (fent.IsRoute())
				return true;
			else
            {
				if (this.commandType == CommandTypes.FabricateNumber &&
					fent.IsNipple() &&
					fent.EnablePropertyPipeFabricate)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True only for number-type formats whose fabricate approach panel has only-one checked.
		/// It is false when that panel is missing.
		/// </summary>
		private bool IsFabricateOnlyOne()
        {
			if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
			{
				if (this.panelFabricateApproach != null)
				{
					if (this.panelFabricateApproach.CheckedOnlyOne)
						return true;
				}
			}
			return false;
		}
		#endregion
	}
}
