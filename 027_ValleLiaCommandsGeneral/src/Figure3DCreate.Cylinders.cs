/*
 * Builds 3D solid entities (polyface solids, rounded cubes, several kinds of cylinder, trapezoid
 * and barrel cylinders) from points the user picks, as part of a multi-point command. The command
 * keeps one entity under construction in `this.entity`. Each Create method reuses that entity when
 * it already has the right type and otherwise asks CreateEntity for a new one, then fills it from
 * the pick, the design panel's pen and paint settings, and the type-specific panel in
 * `this.panel`. OnMovePoint handlers rebuild the entity as a live preview and repaint.
 * OnSelectChanged handlers commit it once enough points exist: they validate it with
 * CheckParameters, then flush it or report the errors and cancel, and finally reset the entity and
 * the pick list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using CubeCylinder = ValleLia.Entities.General.CubeCylinder;
using Cylinder = ValleLia.Entities.General.Cylinder;
using CylinderBarrel = ValleLia.Entities.General.CylinderBarrel;
using CylinderLean = ValleLia.Entities.General.CylinderLean;
using Layout = ValleLia.Drawing.Layout;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using PolyfaceSolid = ValleLia.Entities.General.PolyfaceSolid;
using Viewport = ValleLia.Drawing.Viewport;
namespace ValleLia.Commands.General
{
	public partial class Figure3DCreate : MultiPointsCommand
	{
		/// <summary>
		/// Fills a polyface solid from a point outline and the panels, and stores it in
		/// `this.entity`. It requires `this.panel` to be a PolyfaceSolidCreatePanel, because its
		/// height and placement base are read without a null check. The solid's base floor comes
		/// from the height panel only while height entry is enabled, and otherwise it is an empty
		/// string.
		/// </summary>
		public void SetPolyfaceSolidEntity(PointArray points, List<PolyfaceSolidVertexType> vertexTypeList, Layout layout, Viewport viewport, Point normal, Point vector, Viewport lastViewport)
		{
			PolyfaceSolid polyfaceSolid = this.entity as PolyfaceSolid;
			if (polyfaceSolid == null)
			{
				polyfaceSolid = (PolyfaceSolid)this.CreateEntity(typeof(PolyfaceSolid));
			}
			PolyfaceSolidCreatePanel polyfaceSolidCreatePanel = this.panel as PolyfaceSolidCreatePanel;
			string baseFloor;
			if (this.HeightPanel.IsEnabledHeight)
			{
				baseFloor = this.HeightPanel.BaseFloor;
			}
			else
			{
				baseFloor = "";
			}
			polyfaceSolid.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			polyfaceSolid.Normal = normal;
			polyfaceSolid.Vector = vector;
			polyfaceSolid.LayerID = this.GetLayerIDAndFloorCheck(polyfaceSolid.BaseFloor);
			polyfaceSolid.PenColor = base.DesignPanel.Color;
			polyfaceSolid.PenWidth = base.DesignPanel.Width;
			polyfaceSolid.PenPattern = base.DesignPanel.Pattern;
			polyfaceSolid.Paint = base.DesignPanel.Paint;
			polyfaceSolid.ArrangeBaseID = polyfaceSolidCreatePanel.ArrBasePosition;
			polyfaceSolid.HideRidgeline = true;
			// The base point is the centre of the outline's bounding box. For example, a minimum
			// of (0,0,0) and a maximum of (4,2,0) give (2,1,0).
			Point point = points.Minimum();
			Point point2 = points.Maximum();
			Point point3 = new Point((point2.X + point.X) * 0.5, (point2.Y + point.Y) * 0.5, (point2.Z + point.Z) * 0.5);
			Point point4 = point3;
			// The polyface is placed at the box centre with the solid's normal and vector, and
			// gets the outline points. It is then assigned back to the solid so the solid holds
			// the configured values.
			Polyface polyface = polyfaceSolid.Polyface;
			polyface.Point = point4;
			Point normal2 = polyfaceSolid.Normal;
			polyface.Normal = normal2;
			Point vector2 = polyfaceSolid.Vector;
			polyface.Vector = vector2;
			polyface.SetPoints(points, false);
			polyfaceSolid.Polyface = polyface;
			// Plane is a value type, since it is built with default(Plane) and then has its
			// properties set. Assigning it to PlaneOfLower therefore stores a copy, so reusing the
			// same variable for the upper plane leaves the lower plane unchanged.
			Plane plane = default(Plane);
			plane.Point = point4;
			Point normal3 = polyfaceSolid.Normal;
			plane.Normal = normal3;
			polyfaceSolid.PlaneOfLower = plane;
			// The upper plane is the lower plane moved along the normal by the panel height. With
			// centre (2,1,0), normal (0,0,1) and height 3, its point is (2,1,3). Depth is set to
			// the same height.
			Point point5 = polyfaceSolid.Normal * polyfaceSolidCreatePanel.Height;
			Point point6 = point3 + point5;
			plane.Point = point6;
			Point normal4 = polyfaceSolid.Normal;
			plane.Normal = normal4;
			polyfaceSolid.PlaneOfUpper = plane;
			polyfaceSolid.BasePoint = point3;
			polyfaceSolid.Depth = polyfaceSolidCreatePanel.Height;
			// A null list leaves the vertex types untouched. Otherwise entry i is applied to
			// vertex i for every index from 0 to Count-1, and an empty list applies nothing.
			if (vertexTypeList != null)
			{
				int i = 0;
				if (i < vertexTypeList.Count)
				{
					do
					{
						polyfaceSolid.set_VertexType(i, vertexTypeList[i]);
						i++;
					}
					while (i < vertexTypeList.Count);
				}
			}
			polyface.Normalize();
			// HeightFromZero is taken from the height panel only when the viewport revises point
			// heights and a base floor is set. Because the base floor is empty while height entry
			// is disabled, a disabled height panel always skips this step.
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(polyfaceSolid.BaseFloor))
			{
				polyfaceSolid.HeightFromZero = this.HeightPanel.HeightFromZero;
			}
			this.entity = polyfaceSolid;
		}
		/// <summary>
		/// Commits the polyface solid. The selector that is currently active decides how it is
		/// rebuilt: the point selector rebuilds it with a null argument, and the line selector uses
		/// the overload with no argument. With any other selector, the existing `this.entity` is
		/// validated as it is.
		/// </summary>
		public void PolyfaceSolidFlushUpdate()
		{
			object selectItem = base.SelectItem;
			if (selectItem == this.selectPoint)
			{
				this.CreatePolyfaceSolid(null);
			}
			else
			{
				object selectItem2 = base.SelectItem;
				SelectLine selectLine = this.selectLine;
				if (selectItem2 == selectLine)
				{
					this.CreatePolyfaceSolid();
				}
			}
			// CheckParameters fills the collection with messages when it fails. In that case the
			// messages are shown and the pending entities are discarded instead of committed.
			StringCollection stringCollection = new StringCollection();
			if (this.entity.CheckParameters(stringCollection))
			{
				base.FlushUpdateEntities();
			}
			else
			{
				Message.Error(stringCollection);
				base.CancelUpdateEntities();
			}
			// Every piece of pick state is reset so the next solid starts from nothing: the
			// entity, the points and their base point, the selected lines, the command's line list
			// and the rubber-band graphics.
			this.entity = null;
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			this.selectLine.Clear();
			this.cmdSelectedLineList.Clear();
			this.rubberItem.Clear();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Placing a rounded cube takes a single pick, which is taken in world mode.
		/// </summary>
		public void OnStartCubeCylinder()
		{
			base.OperationMessage = "角丸体を配置する位置を指定します";
			this.selectPoint.PointOnWorldMode = true;
		}
		/// <summary>
		/// Rebuilds the preview at the cursor on every move, so the shape follows the pointer
		/// before the pick is confirmed.
		/// </summary>
		public void OnMovePointCubeCylinder(SelectedPoint tempItem)
		{
			this.CreateCubeCylinder(tempItem);
			base.Invalidate();
		}
		/// <summary>
		/// One pick is enough to commit. Extra picks are ignored, because only the first point is
		/// used.
		/// </summary>
		public void OnSelectChangedPointCubeCylinder()
		{
			if (this.selectPoint.Count >= 1)
			{
				this.CreateCubeCylinder(this.selectPoint[0]);
				StringCollection stringCollection = new StringCollection();
				if (this.entity.CheckParameters(stringCollection))
				{
					base.FlushUpdateEntities();
				}
				else
				{
					Message.Error(stringCollection);
					base.CancelUpdateEntities();
				}
				base.Invalidate();
				this.entity = null;
				this.selectPoint.Clear();
			}
			else if (this.entity != null)
			{
				base.CancelUpdateEntities();
				this.entity = null;
				base.Invalidate();
			}
		}
		/// <summary>
		/// Builds a rounded cube at a pick. Its upper radius, lower width and height, and depth
		/// come from `this.panel`, which must be a CubeCylinderCreatePanel. Floor, viewport,
		/// layout, normal and vector come from the pick.
		/// </summary>
		public void CreateCubeCylinder(SelectedPoint p1)
		{
			CubeCylinder cubeCylinder = this.entity as CubeCylinder;
			CubeCylinderCreatePanel cubeCylinderCreatePanel = this.panel as CubeCylinderCreatePanel;
			if (cubeCylinder == null)
			{
				cubeCylinder = (CubeCylinder)this.CreateEntity(typeof(CubeCylinder));
			}
			string baseFloor = p1.BaseFloor;
			Viewport viewport = p1.Viewport;
			Layout layout = p1.Layout;
			cubeCylinder.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			cubeCylinder.Normal = p1.Normal;
			cubeCylinder.Vector = p1.Vector;
			cubeCylinder.PenColor = base.DesignPanel.Color;
			cubeCylinder.PenWidth = base.DesignPanel.Width;
			cubeCylinder.PenPattern = base.DesignPanel.Pattern;
			cubeCylinder.Paint = base.DesignPanel.Paint;
			cubeCylinder.ArrangeBaseID = cubeCylinderCreatePanel.ArrBasePosition;
			cubeCylinder.RadiusOfUpper = cubeCylinderCreatePanel.RadiusOfUpper;
			cubeCylinder.WidthOfLower = cubeCylinderCreatePanel.WidthOfLower;
			cubeCylinder.HeightOfLower = cubeCylinderCreatePanel.HeightOfLower;
			cubeCylinder.Depth = cubeCylinderCreatePanel.Depth;
			// The base point is set before Rotate, and the rotation's pivot is the same pick. The
			// dialog's matrix therefore turns the solid about the placement point instead of
			// moving it away.
			cubeCylinder.BasePoint = p1.Point;
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			Matrix rotateMatrix = this.dialog.RotateMatrix;
			rotateArg.RotateMatrix = rotateMatrix;
			cubeCylinder.Rotate(rotateArg);
			// The layer lookup uses the BaseFloor that SetCommonMode assigned from the pick, so it
			// must run after that call.
			cubeCylinder.LayerID = this.GetLayerIDAndFloorCheck(cubeCylinder.BaseFloor);
			Viewport viewport2 = p1.Viewport;
			// The absolute height is recorded as the pick's Z only when the viewport revises point
			// heights and the pick carries a base floor.
			if (viewport2 != null && viewport2.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				cubeCylinder.HeightFromZero = p1.Point.Z;
			}
			this.entity = cubeCylinder;
		}
		/// <summary>
		/// Sets the first prompt for the selected cylinder mode. Only mode 1, placement by a single
		/// point, picks in world mode. The other modes measure from the points themselves.
		/// </summary>
		public void OnStartCylinder()
		{
			CylinderCreatePanel cylinderCreatePanel = this.panel as CylinderCreatePanel;
			this.SetOperationMessageCylinder();
			// The angle pitch is stored as the string "15" on the selector's panel, because the
			// panel takes text.
			this.selectPoint.PointOnWorldMode = (cylinderCreatePanel.RadioType == 1);
			string anglePitch = "15";
			this.selectPoint.Panel.AnglePitch = anglePitch;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Previews the cylinder for the current mode only when the cursor would supply the last
		/// missing point. That means after one pick for modes 0, 2 and 3, before any pick for mode
		/// 1, and after two picks for mode 4.
		/// </summary>
		public void OnMovePointCylinder(SelectedPoint tempItem)
		{
			int radioType = (this.panel as CylinderCreatePanel).RadioType;
			switch (radioType)
			{
			case 0:
				if (this.selectPoint.Count == 1)
				{
					this.CreateCylinderTwoPoint(this.selectPoint[0], tempItem);
				}
				break;
			case 1:
				if (this.selectPoint.Count == 0)
				{
					this.CreateCylinderOnePoint(tempItem);
				}
				break;
			case 2:
				if (this.selectPoint.Count == 1)
				{
					this.CreateCylinderPassPoint(this.selectPoint[0], tempItem);
				}
				break;
			case 3:
				if (this.selectPoint.Count == 1)
				{
					this.CreateCylinderTwoCenterPoint(this.selectPoint[0], tempItem);
				}
				break;
			// Mode 4 redraws its rubber band on every move, and clearing it first stops old marks
			// from piling up. With one pick it marks that point and draws a line to the cursor.
			// With two picks it marks both, joins them, and previews a cylinder that uses the
			// cursor as the rim point.
			case 4:
				this.rubberItem.Clear();
				if (this.selectPoint.Count >= 1)
				{
					this.rubberItem.Visible = true;
					this.rubberItem.LayoutID = tempItem.Layout.ID;
					this.AddRubberPoint(tempItem.Viewport, this.selectPoint[0].Point);
					if (this.selectPoint.Count == 1)
					{
						this.AddRubberLine(tempItem.Viewport, this.selectPoint[0].Point, tempItem.Point);
					}
					else if (this.selectPoint.Count == 2)
					{
						this.AddRubberPoint(tempItem.Viewport, this.selectPoint[1].Point);
						this.AddRubberLine(tempItem.Viewport, this.selectPoint[0].Point, this.selectPoint[1].Point);
						this.CreateCylinderThreePoint(this.selectPoint[0], this.selectPoint[1], tempItem);
					}
				}
				break;
			}
			base.Invalidate();
		}
		/// <summary>
		/// Reacts to a change in the pick list for the selected mode, committing once the mode has
		/// all its points. Afterwards the prompt is refreshed, because it depends on the new pick
		/// count.
		/// </summary>
		public void OnSelectChangedPointCylinder()
		{
			CylinderCreatePanel cylinderCreatePanel = this.panel as CylinderCreatePanel;
			int radioType = cylinderCreatePanel.RadioType;
			switch (radioType)
			{
			// Modes 0 and 2 both need two picks. Mode 0 reads them as centre and rim, and mode 2
			// reads them as the two ends of a diameter. The mode is checked again so that the
			// matching builder runs.
			case 0:
			case 2:
				if (this.selectPoint.Count == 2)
				{
					if (cylinderCreatePanel.RadioType == 0)
					{
						this.CreateCylinderTwoPoint(this.selectPoint[0], this.selectPoint[1]);
					}
					else
					{
						this.CreateCylinderPassPoint(this.selectPoint[0], this.selectPoint[1]);
					}
					StringCollection stringCollection4 = new StringCollection();
					if (this.entity.CheckParameters(stringCollection4))
					{
						base.FlushUpdateEntities();
					}
					else
					{
						Message.Error(stringCollection4);
						base.CancelUpdateEntities();
					}
					this.entity = null;
					this.selectPoint.Clear();
					this.selectPoint.SetBasePoint();
				}
				else if (this.selectPoint.Count == 1)
				{
					this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
				}
				else
				{
					if (this.entity != null)
					{
						base.CancelUpdateEntities();
						this.entity = null;
						base.Invalidate();
					}
					this.selectPoint.SetBasePoint();
				}
				break;
			// Mode 1 commits as soon as one point is picked. Its dimensions come entirely from the
			// panel.
			case 1:
				if (this.selectPoint.Count == 1)
				{
					this.CreateCylinderOnePoint(this.selectPoint[0]);
					StringCollection stringCollection = new StringCollection();
					if (this.entity.CheckParameters(stringCollection))
					{
						base.FlushUpdateEntities();
					}
					else
					{
						Message.Error(stringCollection);
						base.CancelUpdateEntities();
					}
					this.entity = null;
					this.selectPoint.Clear();
					this.selectPoint.SetBasePoint();
				}
				break;
			// Mode 3 follows the same pattern as modes 0 and 2. The two picks are the centres of
			// the two end faces.
			case 3:
				if (this.selectPoint.Count == 2)
				{
					this.CreateCylinderTwoCenterPoint(this.selectPoint[0], this.selectPoint[1]);
					StringCollection stringCollection2 = new StringCollection();
					if (this.entity.CheckParameters(stringCollection2))
					{
						base.FlushUpdateEntities();
					}
					else
					{
						Message.Error(stringCollection2);
						base.CancelUpdateEntities();
					}
					this.entity = null;
					this.selectPoint.Clear();
					this.selectPoint.SetBasePoint();
				}
				else if (this.selectPoint.Count == 1)
				{
					this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
				}
				else
				{
					if (this.entity != null)
					{
						base.CancelUpdateEntities();
						this.entity = null;
						base.Invalidate();
					}
					this.selectPoint.SetBasePoint();
				}
				break;
			case 4:
				if (this.selectPoint.Count == 3)
				{
					this.CreateCylinderThreePoint(this.selectPoint[0], this.selectPoint[1], this.selectPoint[2]);
					StringCollection stringCollection3 = new StringCollection();
					if (this.entity.CheckParameters(stringCollection3))
					{
						base.FlushUpdateEntities();
					}
					else
					{
						Message.Error(stringCollection3);
						base.CancelUpdateEntities();
					}
					this.entity = null;
					this.selectPoint.Clear();
					this.selectPoint.SetBasePoint();
					this.rubberItem.Clear();
				}
				else if (this.selectPoint.Count == 2)
				{
					Point point = (this.selectPoint[0].Point + this.selectPoint[1].Point) / 2.0;
					this.selectPoint.SetBasePoint(point);
				}
				else if (this.selectPoint.Count == 1)
				{
					if (this.entity != null)
					{
						base.CancelUpdateEntities();
						this.entity = null;
						base.Invalidate();
					}
					this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
				}
				else
				{
					if (this.entity != null)
					{
						base.CancelUpdateEntities();
						this.entity = null;
						base.Invalidate();
					}
					this.selectPoint.SetBasePoint();
				}
				break;
			}
			this.SetOperationMessageCylinder();
		}
		/// <summary>
		/// Chooses the prompt from the mode and the current pick count. Because commits clear the
		/// picks before this method runs, the prompt returns to the first step after each cylinder
		/// is placed.
		/// </summary>
		public void SetOperationMessageCylinder()
		{
			CylinderCreatePanel cylinderCreatePanel = this.panel as CylinderCreatePanel;
			if (cylinderCreatePanel.RadioType == 0)
			{
				if (this.selectPoint.Count == 1)
				{
					base.OperationMessage = "円周上の位置を指定します";
				}
				else
				{
					base.OperationMessage = "円(円柱の下面)の中心点を指定します";
				}
			}
			else if (cylinderCreatePanel.RadioType == 1)
			{
				base.OperationMessage = "円柱を配置する位置を指定します";
			}
			else if (cylinderCreatePanel.RadioType == 2)
			{
				if (this.selectPoint.Count == 1)
				{
					base.OperationMessage = "円周上(円柱の下面)の位置を２ヶ所､指定します。もう一方の位置を指定します";
				}
				else
				{
					base.OperationMessage = "円周上(円柱の下面)の位置を２ヶ所､指定します。最初の位置を指定します";
				}
			}
			else if (cylinderCreatePanel.RadioType == 3)
			{
				if (this.selectPoint.Count == 1)
				{
					base.OperationMessage = "下面の中心点を指定します";
				}
				else
				{
					base.OperationMessage = "上面の中心点を指定します";
				}
			}
			else if (cylinderCreatePanel.RadioType == 4)
			{
				if (this.selectPoint.Count == 2)
				{
					base.OperationMessage = "円周上の位置を指定します";
				}
				else if (this.selectPoint.Count == 1)
				{
					base.OperationMessage = "下面の中心点を指定します";
				}
				else
				{
					base.OperationMessage = "上面の中心点を指定します";
				}
			}
		}
		/// <summary>
		/// Builds a cylinder from a centre pick and a rim pick. Depth comes from the panel height.
		/// Floor, viewport, normal and vector come from the rim pick, not from the centre.
		/// </summary>
		public void CreateCylinderTwoPoint(SelectedPoint centerPoint, SelectedPoint passPoint)
		{
			Cylinder cylinder = this.entity as Cylinder;
			CylinderCreatePanel cylinderCreatePanel = this.panel as CylinderCreatePanel;
			if (cylinder == null)
			{
				cylinder = (Cylinder)this.CreateEntity(typeof(Cylinder));
			}
			Point zvector = Point.ZVector;
			// The rim pick is projected along Z onto the plane through the centre, so the radius is
			// measured in the centre's plane. For example, centre (0,0,5), a rim at (3,4,0) and a
			// horizontal plane give a projected rim of (3,4,5) and a radius of 5.
			Point point = Plane.Project(centerPoint.Point, passPoint.Normal, passPoint.Point, zvector);
			string baseFloor = passPoint.BaseFloor;
			Viewport viewport = passPoint.Viewport;
			Layout layout = passPoint.Layout;
			cylinder.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			cylinder.PenColor = base.DesignPanel.Color;
			cylinder.PenWidth = base.DesignPanel.Width;
			cylinder.PenPattern = base.DesignPanel.Pattern;
			cylinder.Paint = base.DesignPanel.Paint;
			cylinder.Normal = passPoint.Normal;
			cylinder.Vector = passPoint.Vector;
			cylinder.Radius = centerPoint.Point.Distance(point);
			cylinder.Depth = cylinderCreatePanel.Height;
			cylinder.BasePoint = centerPoint.Point;
			cylinder.LayerID = this.GetLayerIDAndFloorCheck(cylinder.BaseFloor);
			Viewport viewport2 = passPoint.Viewport;
			// The recorded height is the rim pick's Z, not the centre's.
			if (viewport2 != null && viewport2.EnabledPointReviseHeight && !string.IsNullOrEmpty(passPoint.BaseFloor))
			{
				cylinder.HeightFromZero = passPoint.Point.Z;
			}
			this.entity = cylinder;
		}
		/// <summary>
		/// Builds a cylinder whose radius and height both come from the panel, placed at the pick.
		/// It is rotated about that pick by the dialog's matrix.
		/// </summary>
		public void CreateCylinderOnePoint(SelectedPoint centerPoint)
		{
			Cylinder cylinder = this.entity as Cylinder;
			CylinderCreatePanel cylinderCreatePanel = this.panel as CylinderCreatePanel;
			if (cylinder == null)
			{
				cylinder = (Cylinder)this.CreateEntity(typeof(Cylinder));
			}
			string baseFloor = centerPoint.BaseFloor;
			Viewport viewport = centerPoint.Viewport;
			Layout layout = centerPoint.Layout;
			cylinder.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			cylinder.PenColor = base.DesignPanel.Color;
			cylinder.PenWidth = base.DesignPanel.Width;
			cylinder.PenPattern = base.DesignPanel.Pattern;
			cylinder.Paint = base.DesignPanel.Paint;
			cylinder.ArrangeBaseID = cylinderCreatePanel.ArrBasePosition;
			cylinder.Normal = centerPoint.Normal;
			cylinder.Vector = centerPoint.Vector;
			cylinder.Radius = cylinderCreatePanel.Radius;
			cylinder.Depth = cylinderCreatePanel.Height;
			cylinder.BasePoint = centerPoint.Point;
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = centerPoint.Point;
			Matrix rotateMatrix = this.dialog.RotateMatrix;
			rotateArg.RotateMatrix = rotateMatrix;
			cylinder.Rotate(rotateArg);
			cylinder.LayerID = this.GetLayerIDAndFloorCheck(cylinder.BaseFloor);
			Viewport viewport2 = centerPoint.Viewport;
			if (viewport2 != null && viewport2.EnabledPointReviseHeight && !string.IsNullOrEmpty(centerPoint.BaseFloor))
			{
				cylinder.HeightFromZero = centerPoint.Point.Z;
			}
			this.entity = cylinder;
		}
		/// <summary>
		/// Builds a cylinder from two rim picks. Floor, viewport, normal and vector come from the
		/// second pick, and depth comes from the panel height.
		/// </summary>
		public void CreateCylinderPassPoint(SelectedPoint passPoint1, SelectedPoint passPoint2)
		{
			Cylinder cylinder = this.entity as Cylinder;
			CylinderCreatePanel cylinderCreatePanel = this.panel as CylinderCreatePanel;
			if (cylinder == null)
			{
				cylinder = (Cylinder)this.CreateEntity(typeof(Cylinder));
			}
			Point zvector = Point.ZVector;
			Point point = Plane.Project(passPoint1.Point, passPoint2.Normal, passPoint2.Point, zvector);
			string baseFloor = passPoint2.BaseFloor;
			Viewport viewport = passPoint2.Viewport;
			Layout layout = passPoint2.Layout;
			cylinder.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			cylinder.PenColor = base.DesignPanel.Color;
			cylinder.PenWidth = base.DesignPanel.Width;
			cylinder.PenPattern = base.DesignPanel.Pattern;
			cylinder.Paint = base.DesignPanel.Paint;
			cylinder.Normal = passPoint2.Normal;
			cylinder.Vector = passPoint2.Vector;
			// The two picks are the ends of a diameter. Picks at (0,0,0) and (4,0,0) give radius 2
			// and base point (2,0,0). The second pick is projected along Z onto the first pick's
			// plane first, so height differences do not lengthen the diameter.
			cylinder.Radius = passPoint1.Point.Distance(point) * 0.5;
			cylinder.Depth = cylinderCreatePanel.Height;
			// The base point is halfway between the first pick and the projected second pick,
			// which is the centre of the diameter they span.
			Point point2 = Line.Lerp(passPoint1.Point, point, 0.5);
			cylinder.BasePoint = point2;
			cylinder.LayerID = this.GetLayerIDAndFloorCheck(cylinder.BaseFloor);
			Viewport viewport2 = passPoint2.Viewport;
			if (viewport2 != null && viewport2.EnabledPointReviseHeight && !string.IsNullOrEmpty(passPoint2.BaseFloor))
			{
				cylinder.HeightFromZero = passPoint2.Point.Z;
			}
			this.entity = cylinder;
		}
		/// <summary>
		/// Builds a cylinder whose axis runs from the second centre to the first. For example,
		/// centres (0,0,10) and (0,0,0) give normal (0,0,1), depth 10 and a base point at (0,0,0).
		/// The radius comes from the panel, and the side vector is derived from the normal with
		/// Vertical().
		/// </summary>
		public void CreateCylinderTwoCenterPoint(SelectedPoint centerPoint1, SelectedPoint centerPoint2)
		{
			Cylinder cylinder = this.entity as Cylinder;
			CylinderCreatePanel cylinderCreatePanel = this.panel as CylinderCreatePanel;
			if (cylinder == null)
			{
				cylinder = (Cylinder)this.CreateEntity(typeof(Cylinder));
			}
			string baseFloor = centerPoint2.BaseFloor;
			Viewport viewport = centerPoint2.Viewport;
			Layout layout = centerPoint2.Layout;
			cylinder.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			cylinder.PenColor = base.DesignPanel.Color;
			cylinder.PenWidth = base.DesignPanel.Width;
			cylinder.PenPattern = base.DesignPanel.Pattern;
			cylinder.Paint = base.DesignPanel.Paint;
			Point point = centerPoint1.Point - centerPoint2.Point;
			Point point2 = point.UnitVector();
			cylinder.Normal = point2;
			Point point3 = point2.Vertical();
			cylinder.Vector = point3;
			cylinder.Radius = cylinderCreatePanel.Radius;
			cylinder.Depth = centerPoint1.Point.Distance(centerPoint2.Point);
			cylinder.BasePoint = centerPoint2.Point;
			cylinder.LayerID = this.GetLayerIDAndFloorCheck(cylinder.BaseFloor);
			this.entity = cylinder;
		}
		/// <summary>
		/// Builds a cylinder from two axis centres and a rim pick. The radius is measured in the
		/// plane through the midpoint of the centres, with the axis as its normal. For example,
		/// centres (0,0,10) and (0,0,0) with rim pick (3,4,7) project the rim to (3,4,5), which
		/// gives radius 5 and depth 10.
		/// </summary>
		public void CreateCylinderThreePoint(SelectedPoint centerPoint1, SelectedPoint centerPoint2, SelectedPoint passPoint)
		{
			Cylinder cylinder = this.entity as Cylinder;
			Point point = (centerPoint1.Point + centerPoint2.Point) / 2.0;
			Plane plane;
			Point point2 = centerPoint1.Point - centerPoint2.Point;
			Point point3 = point2.UnitVector();
			plane = default(Plane);
			plane.Point = point;
			plane.Normal = point3;
			if (cylinder == null)
			{
				cylinder = (Cylinder)this.CreateEntity(typeof(Cylinder));
			}
			string baseFloor = passPoint.BaseFloor;
			Viewport viewport = passPoint.Viewport;
			Layout layout = passPoint.Layout;
			cylinder.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			cylinder.PenColor = base.DesignPanel.Color;
			cylinder.PenWidth = base.DesignPanel.Width;
			cylinder.PenPattern = base.DesignPanel.Pattern;
			cylinder.Paint = base.DesignPanel.Paint;
			cylinder.Normal = point3;
			Point point4 = point3.Vertical();
			cylinder.Vector = point4;
			Point point5 = plane.Project(passPoint.Point);
			cylinder.Radius = point.Distance(point5);
			cylinder.Depth = centerPoint1.Point.Distance(centerPoint2.Point);
			cylinder.BasePoint = centerPoint2.Point;
			cylinder.LayerID = this.GetLayerIDAndFloorCheck(cylinder.BaseFloor);
			this.entity = cylinder;
		}
		/// <summary>
		/// Placing a trapezoid cylinder takes a single pick, which is taken in world mode.
		/// </summary>
		public void OnStartCylinderLean()
		{
			base.OperationMessage = "台形円柱を配置する位置を指定します";
			this.selectPoint.PointOnWorldMode = true;
		}
		/// <summary>
		/// Rebuilds the preview at the cursor on every move, before the pick is confirmed.
		/// </summary>
		public void OnMovePointCylinderLean(SelectedPoint tempItem)
		{
			this.CreateCylinderLean(tempItem);
			base.Invalidate();
		}
		/// <summary>
		/// Commits using the first pick. When the pick count returns to zero, a pending preview is
		/// cancelled instead.
		/// </summary>
		public void OnSelectChangedPointCylinderLean()
		{
			if (this.selectPoint.Count >= 1)
			{
				this.CreateCylinderLean(this.selectPoint[0]);
				StringCollection stringCollection = new StringCollection();
				if (this.entity.CheckParameters(stringCollection))
				{
					base.FlushUpdateEntities();
				}
				else
				{
					Message.Error(stringCollection);
					base.CancelUpdateEntities();
				}
				base.Invalidate();
				this.entity = null;
				this.selectPoint.Clear();
			}
			else if (this.entity != null)
			{
				base.CancelUpdateEntities();
				this.entity = null;
				base.Invalidate();
			}
		}
		/// <summary>
		/// Builds a trapezoid cylinder at a pick. Its lower and upper radii, depth and
		/// straight-section lengths come from `this.panel`, which must be a
		/// CylinderLeanCreatePanel. It is rotated about the pick by the dialog's matrix before the
		/// layer is resolved.
		/// </summary>
		public void CreateCylinderLean(SelectedPoint p1)
		{
			CylinderLean cylinderLean = this.entity as CylinderLean;
			CylinderLeanCreatePanel cylinderLeanCreatePanel = this.panel as CylinderLeanCreatePanel;
			if (cylinderLean == null)
			{
				cylinderLean = (CylinderLean)this.CreateEntity(typeof(CylinderLean));
			}
			string baseFloor = p1.BaseFloor;
			Viewport viewport = p1.Viewport;
			Layout layout = p1.Layout;
			cylinderLean.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			cylinderLean.Normal = p1.Normal;
			cylinderLean.Vector = p1.Vector;
			cylinderLean.PenColor = base.DesignPanel.Color;
			cylinderLean.PenWidth = base.DesignPanel.Width;
			cylinderLean.PenPattern = base.DesignPanel.Pattern;
			cylinderLean.Paint = base.DesignPanel.Paint;
			cylinderLean.ArrangeBaseID = cylinderLeanCreatePanel.ArrBasePosition;
			cylinderLean.RadiusOfLower = cylinderLeanCreatePanel.RadiusOfLower;
			cylinderLean.RadiusOfUpper = cylinderLeanCreatePanel.RadiusOfUpper;
			cylinderLean.Depth = cylinderLeanCreatePanel.Depth;
			cylinderLean.StraightOfUpper = cylinderLeanCreatePanel.StraightOfUpper;
			cylinderLean.StraightOfLower = cylinderLeanCreatePanel.StraightOfLower;
			cylinderLean.BasePoint = p1.Point;
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			Matrix rotateMatrix = this.dialog.RotateMatrix;
			rotateArg.RotateMatrix = rotateMatrix;
			cylinderLean.Rotate(rotateArg);
			cylinderLean.LayerID = this.GetLayerIDAndFloorCheck(cylinderLean.BaseFloor);
			Viewport viewport2 = p1.Viewport;
			// The absolute height is recorded as the pick's Z only when the viewport revises point
			// heights and the pick has a base floor.
			if (viewport2 != null && viewport2.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				cylinderLean.HeightFromZero = p1.Point.Z;
			}
			this.entity = cylinderLean;
		}
		/// <summary>
		/// Placing a barrel cylinder takes a single pick, which is taken in world mode.
		/// </summary>
		public void OnStartCylinderBarrel()
		{
			base.OperationMessage = "樽形円柱を配置する位置を指定します";
			this.selectPoint.PointOnWorldMode = true;
		}
		/// <summary>
		/// Rebuilds the preview at the cursor on every move, before the pick is confirmed.
		/// </summary>
		public void OnMovePointCylinderBarrel(SelectedPoint tempItem)
		{
			this.CreateCylinderBarrel(tempItem);
			base.Invalidate();
		}
		/// <summary>
		/// Commits using the first pick. When the pick count returns to zero, a pending preview is
		/// cancelled instead.
		/// </summary>
		public void OnSelectChangedPointCylinderBarrel()
		{
			if (this.selectPoint.Count >= 1)
			{
				this.CreateCylinderBarrel(this.selectPoint[0]);
				StringCollection stringCollection = new StringCollection();
				if (this.entity.CheckParameters(stringCollection))
				{
					base.FlushUpdateEntities();
				}
				else
				{
					Message.Error(stringCollection);
					base.CancelUpdateEntities();
				}
				base.Invalidate();
				this.entity = null;
				this.selectPoint.Clear();
			}
			else if (this.entity != null)
			{
				base.CancelUpdateEntities();
				this.entity = null;
				base.Invalidate();
			}
		}
		/// <summary>
		/// Builds a barrel cylinder at a pick. Its radius, height and swell come from `this.panel`,
		/// which must be a CylinderBarrelCreatePanel. The base point is set before the rotation so
		/// the solid turns about the pick.
		/// </summary>
		public void CreateCylinderBarrel(SelectedPoint p1)
		{
			CylinderBarrel cylinderBarrel = this.entity as CylinderBarrel;
			CylinderBarrelCreatePanel cylinderBarrelCreatePanel = this.panel as CylinderBarrelCreatePanel;
			if (cylinderBarrel == null)
			{
				cylinderBarrel = (CylinderBarrel)this.CreateEntity(typeof(CylinderBarrel));
			}
			string baseFloor = p1.BaseFloor;
			Viewport viewport = p1.Viewport;
			Layout layout = p1.Layout;
			cylinderBarrel.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			cylinderBarrel.ArrangeBaseID = cylinderBarrelCreatePanel.ArrBasePosition;
			cylinderBarrel.PenColor = base.DesignPanel.Color;
			cylinderBarrel.PenWidth = base.DesignPanel.Width;
			cylinderBarrel.PenPattern = base.DesignPanel.Pattern;
			cylinderBarrel.Paint = base.DesignPanel.Paint;
			cylinderBarrel.Radius = cylinderBarrelCreatePanel.Radius;
			cylinderBarrel.Depth = cylinderBarrelCreatePanel.Height;
			cylinderBarrel.Swell = cylinderBarrelCreatePanel.Swell;
			cylinderBarrel.Normal = p1.Normal;
			cylinderBarrel.Vector = p1.Vector;
			cylinderBarrel.BasePoint = p1.Point;
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			Matrix rotateMatrix = this.dialog.RotateMatrix;
			rotateArg.RotateMatrix = rotateMatrix;
			cylinderBarrel.Rotate(rotateArg);
			cylinderBarrel.LayerID = this.GetLayerIDAndFloorCheck(cylinderBarrel.BaseFloor);
			Viewport viewport2 = p1.Viewport;
			// The absolute height is recorded as the pick's Z only when the viewport revises point
			// heights and the pick has a base floor.
			if (viewport2 != null && viewport2.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				cylinderBarrel.HeightFromZero = p1.Point.Z;
			}
			this.entity = cylinderBarrel;
		}
		/// <summary>
		/// Placing a swelled cylinder takes a single pick, which is taken in world mode.
		/// </summary>
		public void OnStartCylinderSwell()
		{
			base.OperationMessage = "膨形円柱を配置する位置を指定します";
			this.selectPoint.PointOnWorldMode = true;
		}
		/// <summary>
		/// Rebuilds the swelled-cylinder preview at the cursor on each move, then repaints.
		/// </summary>
		public void OnMovePointCylinderSwell(SelectedPoint tempItem)
		{
			this.CreateCylinderSwell(tempItem);
			base.Invalidate();
		}
	}
}
