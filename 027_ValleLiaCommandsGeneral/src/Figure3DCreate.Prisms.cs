/*
 * Builds preview and final 3D solids for a multi-point command: a bent cube, a cube with one of
 * several profile shapes, a triangular prism, a regular-polygon prism and a polygon solid from
 * points or picked lines. Each shape follows the same cycle. OnStart sets the prompt and how
 * points are picked. OnMovePoint rebuilds the shared `entity` from the confirmed points plus the
 * cursor point and redraws. OnSelectChanged rebuilds from the confirmed points, runs
 * CheckParameters, then either flushes or cancels. After that it clears `entity` and the
 * selection, so the next pick begins a new solid. The Create methods keep one entity alive across
 * calls and read sizes from `panel`, pen settings from DesignPanel and rotation from `dialog`.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Databases;
using static ValleLia.Application;
using CubeBend = ValleLia.Entities.General.CubeBend;
using CubeVarious = ValleLia.Entities.General.CubeVarious;
using TrianglePrism = ValleLia.Entities.General.TrianglePrism;
using RegularPrism = ValleLia.Entities.General.RegularPrism;
using Polyline = ValleLia.Primitives.Polyline;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	public partial class Figure3DCreate : MultiPointsCommand
	{
		/// <summary>
		/// Builds or updates the bent cube in `entity` at one picked point. It reuses the existing
		/// object while `entity` is already a CubeBend, so mouse moves reshape one preview instead
		/// of creating new ones. `panel` must be a CubeBendCreatePanel here, because `obj` is read
		/// without a null check.
		/// </summary>
		public void CreateCubeBend(SelectedPoint p1)
		{
			CubeBend cubeBend = entity as CubeBend;
			CubeBendCreatePanel obj = panel as CubeBendCreatePanel;
			if (cubeBend == null)
			{
				cubeBend = (CubeBend)CreateEntity(typeof(CubeBend));
			}
			// SetCommonMode comes first so the layout, viewport and floor are in place before the
			// sizes, the rotation and the layer lookup that reads BaseFloor.
			cubeBend.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
			cubeBend.PenColor = DesignPanel.Color;
			cubeBend.PenWidth = DesignPanel.Width;
			cubeBend.PenPattern = DesignPanel.Pattern;
			cubeBend.Paint = DesignPanel.Paint;
			cubeBend.ArrangeBaseID = obj.ArrBasePosition;
			cubeBend.Normal = p1.Normal;
			cubeBend.Vector = p1.Vector;
			cubeBend.Height = obj.Height;
			cubeBend.Width = obj.Width;
			cubeBend.Deflection = obj.Deflection;
			cubeBend.Theta = obj.Theta;
			// BasePoint and argRotate.BasePoint both take the picked point, so the rotation below
			// turns the cube about where the user clicked.
			cubeBend.BasePoint = p1.Point;
			argRotate.BasePoint = p1.Point;
			Matrix matrix = Matrix.RotationX(-90.0);
			Matrix rotateMatrix = dialog.RotateMatrix;
			// The dialog's rotation is combined with a fixed -90 degree turn about X in this
			// order. Swapping the operands would give a different orientation, since matrix
			// products do not commute.
			Matrix rotateMatrix2 = rotateMatrix * matrix;
			argRotate.RotateMatrix = rotateMatrix2;
			cubeBend.Rotate(argRotate);
			// The layer is looked up from the floor that SetCommonMode gave the entity, so this
			// must stay after that call.
			cubeBend.LayerID = GetLayerIDAndFloorCheck(cubeBend.BaseFloor);
			Viewport viewport = p1.Viewport;
			// The absolute height is taken from the picked Z only when the viewport revises point
			// heights and the point names a floor. A null or empty floor name keeps the height the
			// entity already has.
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				cubeBend.HeightFromZero = p1.Point.Z;
			}
			// Stored back so the next move or the final pick updates this same object.
			entity = cubeBend;
		}

		public void OnStartCubeVarious()
		{
			OperationMessage = "任意曲折体を配置する位置を指定します";
			// Points for this shape are picked in world coordinates.
			selectPoint.PointOnWorldMode = true;
		}

		public void OnMovePointCubeVarious(SelectedPoint tempItem)
		{
			CreateCubeVarious(tempItem);
			Invalidate();
		}

		/// <summary>
		/// A single confirmed point completes the cube. The final build uses only that point, with
		/// no cursor point.
		/// </summary>
		public void OnSelectChangedPointCubeVarious()
		{
			if (selectPoint.Count >= 1)
			{
				CreateCubeVarious(selectPoint[0]);
				StringCollection stringCollection = new StringCollection();
				// CheckParameters fills the collection with messages when a size is invalid. The
				// command then reports them and discards the preview instead of committing it.
				if (((DbEntity)entity).CheckParameters(stringCollection))
				{
					FlushUpdateEntities();
				}
				else
				{
					Message.Error(stringCollection);
					CancelUpdateEntities();
				}
				Invalidate();
				// Clearing `entity` and the selection lets the next click start a new solid rather
				// than editing the committed one.
				entity = null;
				selectPoint.Clear();
			}
			else if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Same flow as the bent cube, but with separate lower and upper sizes. The panel's single
		/// Deflection is applied to both the upper and the lower part.
		/// </summary>
		public void CreateCubeVarious(SelectedPoint p1)
		{
			CubeVarious cubeVarious = entity as CubeVarious;
			CubeVariousCreatePanel obj = panel as CubeVariousCreatePanel;
			if (cubeVarious == null)
			{
				cubeVarious = (CubeVarious)CreateEntity(typeof(CubeVarious));
			}
			cubeVarious.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
			cubeVarious.Normal = p1.Normal;
			cubeVarious.Vector = p1.Vector;
			cubeVarious.PenColor = DesignPanel.Color;
			cubeVarious.PenWidth = DesignPanel.Width;
			cubeVarious.PenPattern = DesignPanel.Pattern;
			cubeVarious.Paint = DesignPanel.Paint;
			cubeVarious.ArrangeBaseID = obj.ArrBasePosition;
			cubeVarious.WidthOfLower = obj.WidthOfLower;
			cubeVarious.HeightOfLower = obj.HeightOfLower;
			cubeVarious.WidthOfUpper = obj.WidthOfUpper;
			cubeVarious.HeightOfUpper = obj.HeightOfUpper;
			cubeVarious.DeflectionOfUpper = obj.Deflection;
			cubeVarious.DeflectionOfLower = obj.Deflection;
			cubeVarious.Theta = obj.Theta;
			// Maps the panel's profile index to a TypeFlag, for example 3 to Step and 6 to
			// TruncatedCorner. An index outside 0 to 6 leaves Type as the entity already had it.
			switch (obj.Type)
			{
			case 0:
				cubeVarious.Type = ValleLia.Primitives.CubeVarious.TypeFlag.FirstStep;
				break;
			case 1:
				cubeVarious.Type = ValleLia.Primitives.CubeVarious.TypeFlag.Slant;
				break;
			case 2:
				cubeVarious.Type = ValleLia.Primitives.CubeVarious.TypeFlag.FortyFive;
				break;
			case 3:
				cubeVarious.Type = ValleLia.Primitives.CubeVarious.TypeFlag.Step;
				break;
			case 4:
				cubeVarious.Type = ValleLia.Primitives.CubeVarious.TypeFlag.StepBottom;
				break;
			case 5:
				cubeVarious.Type = ValleLia.Primitives.CubeVarious.TypeFlag.Staircase;
				break;
			case 6:
				cubeVarious.Type = ValleLia.Primitives.CubeVarious.TypeFlag.TruncatedCorner;
				break;
			}
			cubeVarious.BasePoint = p1.Point;
			argRotate.BasePoint = p1.Point;
			// Like the bent cube, the dialog rotation is combined with a -90 degree turn about X
			// before rotating about the picked point.
			Matrix matrix = Matrix.RotationX(-90.0);
			Matrix rotateMatrix = dialog.RotateMatrix;
			Matrix rotateMatrix2 = rotateMatrix * matrix;
			argRotate.RotateMatrix = rotateMatrix2;
			cubeVarious.Rotate(argRotate);
			cubeVarious.LayerID = GetLayerIDAndFloorCheck(cubeVarious.BaseFloor);
			Viewport viewport = p1.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				cubeVarious.HeightFromZero = p1.Point.Z;
			}
			entity = cubeVarious;
		}

		/// <summary>
		/// ProcessType 1 places a whole triangle from one point, picked in world coordinates.
		/// ProcessType 0 takes the three bottom vertices one by one. Any other value leaves the
		/// prompt unchanged and turns world mode off.
		/// </summary>
		public void OnStartTrianglePrism()
		{
			switch (((TrianglePrismCreatePanel)panel).ProcessType)
			{
			case 1:
				OperationMessage = "三角形を配置する位置を指定します";
				break;
			case 0:
				OperationMessage = "三角形(三角柱の下面)の頂点を３ヶ所､指定します";
				break;
			}
			selectPoint.PointOnWorldMode = ((TrianglePrismCreatePanel)panel).ProcessType == 1;
			GC.KeepAlive(this);
		}

		public void OnMovePointTrianglePrism(SelectedPoint tempItem)
		{
			// Previews in the mode chosen on the panel. In three-point mode the cursor stands in
			// for the next vertex.
			switch (((TrianglePrismCreatePanel)panel).ProcessType)
			{
			case 1:
				CreateTrianglePrismOnePoint(tempItem);
				break;
			case 0:
				CreateTrianglePrismThreePoint(tempItem);
				break;
			}
			Invalidate();
		}

		public void OnSelectChangedPointTrianglePrism()
		{
			switch (((TrianglePrismCreatePanel)panel).ProcessType)
			{
			// Three-point mode reacts to how many vertices are confirmed. The count-1, count-3 and
			// count-2 checks exclude each other, so their order does not matter.
			case 0:
			{
				// After the first vertex, the base point moves there and the angle pitch text is
				// set, so the second vertex is snapped relative to the first.
				if (selectPoint.Count == 1)
				{
					var point2 = selectPoint[0].Point;
					selectPoint.SetBasePoint(point2);
					string strData6 = "15";
					selectPoint.Panel.AnglePitch = strData6;
					break;
				}
				// The third vertex completes the triangle. The build gets no cursor point, so only
				// the three confirmed vertices are used.
				if (selectPoint.Count == 3)
				{
					CreateTrianglePrismThreePoint(null);
					StringCollection stringCollection2 = new StringCollection();
					if (((DbEntity)entity).CheckParameters(stringCollection2))
					{
						FlushUpdateEntities();
					}
					else
					{
						Message.Error(stringCollection2);
						CancelUpdateEntities();
					}
					entity = null;
					// Resetting the base point as well as clearing the selection stops the next
					// triangle from snapping to the old vertex.
					selectPoint.SetBasePoint();
					selectPoint.Clear();
					break;
				}
				// After two vertices, the base point is the midpoint of the first edge and the
				// edge serves as the reference direction. For example, vertices (0,0,0) and
				// (4,2,0) give base (2,1,0) and direction (4,2,0).
				if (selectPoint.Count == 2)
				{
					var point4 = selectPoint[0].Point;
					Point point5 = selectPoint[1].Point - point4;
					var point6 = selectPoint[1].Point;
					Point initBasePoint = (selectPoint[0].Point + point6) / 2.0;
					selectPoint.SetBasePoint(initBasePoint, point5);
					string strData7 = "X,Y";
					selectPoint.Panel.AnglePitch = strData7;
					break;
				}
				// No vertex is confirmed, or more than three are: any preview is dropped and the
				// base point is cleared.
				if (entity != null)
				{
					CancelUpdateEntities();
					entity = null;
					Invalidate();
				}
				selectPoint.SetBasePoint();
				break;
			}
			case 1:
				// One-point mode commits as soon as one point is confirmed. Other counts do
				// nothing.
				if (selectPoint.Count != 1)
				{
					break;
				}
				CreateTrianglePrismOnePoint(selectPoint[0]);
				StringCollection stringCollection = new StringCollection();
				if (((DbEntity)entity).CheckParameters(stringCollection))
				{
					FlushUpdateEntities();
				}
				else
				{
					Message.Error(stringCollection);
					CancelUpdateEntities();
				}
				entity = null;
				selectPoint.Clear();
				selectPoint.SetBasePoint();
				break;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Derives all three vertices from one point and the panel sizes. It uses the picked point,
		/// that point moved BaseLength along Vector, and that point moved Gap along Vector and
		/// Height along YVector. With Vector (1,0,0), YVector (0,1,0), BaseLength 10, Height 5 and
		/// Gap 3 at the origin, it gives (0,0,0), (3,5,0) and (10,0,0).
		/// </summary>
		public void CreateTrianglePrismOnePoint(SelectedPoint p1)
		{
			TrianglePrism trianglePrism = entity as TrianglePrism;
			TrianglePrismCreatePanel obj = panel as TrianglePrismCreatePanel;
			if (trianglePrism == null)
			{
				trianglePrism = (TrianglePrism)CreateEntity(typeof(TrianglePrism));
			}
			trianglePrism.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
			trianglePrism.Vector = p1.Vector;
			trianglePrism.Normal = p1.Normal;
			trianglePrism.ArrangeBaseID = obj.ArrBasePosition;
			trianglePrism.PenColor = DesignPanel.Color;
			trianglePrism.PenWidth = DesignPanel.Width;
			trianglePrism.PenPattern = DesignPanel.Pattern;
			trianglePrism.Paint = DesignPanel.Paint;
			trianglePrism.Depth = obj.Depth;
			// This reads trianglePrism.Vector and YVector after Vector was set from the pick, so
			// those assignments must stay above.
			Point point = trianglePrism.Vector * obj.BaseLength;
			Point point2 = p1.Point + point;
			Point point3 = trianglePrism.YVector * obj.Height;
			Point point4 = trianglePrism.Vector * obj.Gap;
			Point point5 = p1.Point + point4 + point3;
			trianglePrism.SetPoint(p1.Vector, p1.Normal, p1.Point, point5, point2);
			trianglePrism.BasePoint = p1.Point;
			argRotate.BasePoint = p1.Point;
			// Only the dialog rotation is applied here. There is no extra turn about X as for the
			// cube shapes.
			Matrix rotateMatrix = dialog.RotateMatrix;
			argRotate.RotateMatrix = rotateMatrix;
			trianglePrism.Rotate(argRotate);
			trianglePrism.LayerID = GetLayerIDAndFloorCheck(trianglePrism.BaseFloor);
			Viewport viewport = p1.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				trianglePrism.HeightFromZero = p1.Point.Z;
			}
			entity = trianglePrism;
		}

		/// <summary>
		/// Builds the triangle from the confirmed vertices plus an optional cursor point. It
		/// returns without touching `entity` when it has neither.
		/// </summary>
		public void CreateTrianglePrismThreePoint(SelectedPoint tempPoint)
		{
			TrianglePrism trianglePrism = entity as TrianglePrism;
			TrianglePrismCreatePanel trianglePrismCreatePanel = panel as TrianglePrismCreatePanel;
			if (selectPoint.Count <= 0 && tempPoint == null)
			{
				GC.KeepAlive(this);
				return;
			}
			if (trianglePrism == null)
			{
				trianglePrism = (TrianglePrism)CreateEntity(typeof(TrianglePrism));
			}
			SelectedPoint selectedPoint;
			// Before any vertex is confirmed, the cursor point supplies the layout, viewport and
			// floor.
			if (selectPoint[0] == null)
			{
				selectedPoint = tempPoint;
			}
			else
			{
				selectedPoint = selectPoint[0];
			}
			SelectedPoint selectedPoint2 = selectedPoint;
			trianglePrism.SetCommonMode(selectedPoint2.Layout, selectedPoint2.Viewport, DesignPanel.ModelMode, selectedPoint2.BaseFloor);
			trianglePrism.PenColor = DesignPanel.Color;
			trianglePrism.PenWidth = DesignPanel.Width;
			trianglePrism.PenPattern = DesignPanel.Pattern;
			trianglePrism.Paint = DesignPanel.Paint;
			List<SelectedPoint> list = new List<SelectedPoint>();
			int pointIndex = 0;
			if (0 < selectPoint.Count)
			{
				do
				{
					list.Add(selectPoint[pointIndex]);
					pointIndex++;
				}
				while (pointIndex < selectPoint.Count);
			}
			if (tempPoint != null)
			{
				list.Add(tempPoint);
			}
			// With fewer than three points, the first one is repeated to fill the list, so a
			// degenerate preview can still be drawn. One confirmed vertex plus the cursor gives
			// [p0, cursor, p0].
			if (list.Count < 3)
			{
				do
				{
					list.Add(list[0]);
				}
				while (list.Count < 3);
			}
			// Only the first three list entries are used, and the plane's normal and vector come
			// from the first vertex. This build applies no dialog rotation.
			var point = list[2].Point;
			var point2 = list[1].Point;
			var point3 = list[0].Point;
			var normal = list[0].Normal;
			var vector = list[0].Vector;
			trianglePrism.SetPoint(vector, normal, point3, point2, point);
			trianglePrism.Depth = trianglePrismCreatePanel.Depth;
			trianglePrism.LayerID = GetLayerIDAndFloorCheck(trianglePrism.BaseFloor);
			Viewport viewport = selectedPoint2.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(selectedPoint2.BaseFloor))
			{
				trianglePrism.HeightFromZero = selectedPoint2.Point.Z;
			}
			entity = trianglePrism;
		}

		public void OnStartRegularPrism()
		{
			RegularPrismCreatePanel obj = panel as RegularPrismCreatePanel;
			SetOperationMessageRegularPrism();
			// RadioType1 1 places the prism from one point in world coordinates. RadioType1 0
			// takes a center and then a vertex or edge point.
			selectPoint.PointOnWorldMode = obj.RadioType1 == 1;
			string strData = "15";
			selectPoint.Panel.AnglePitch = strData;
			GC.KeepAlive(this);
		}

		public void OnMovePointRegularPrism(SelectedPoint tempItem)
		{
			RegularPrismCreatePanel regularPrismCreatePanel = panel as RegularPrismCreatePanel;
			// In center mode the preview starts only once the center is confirmed, with the cursor
			// as the second point. Before that, any stale preview is removed.
			if (regularPrismCreatePanel.RadioType1 == 0)
			{
				if (selectPoint.Count >= 1)
				{
					CreateRegularPrism(selectPoint[0], tempItem);
					Invalidate();
				}
				else if (entity != null)
				{
					CancelUpdateEntities();
					entity = null;
					Invalidate();
				}
			}
			else if (regularPrismCreatePanel.RadioType1 == 1)
			{
				// In one-point mode the preview follows the cursor only while nothing is
				// confirmed.
				if (selectPoint.Count == 0)
				{
					CreateRegularPrism(tempItem);
					Invalidate();
				}
				else if (entity != null)
				{
					CancelUpdateEntities();
					entity = null;
					Invalidate();
				}
			}
		}

		public void OnSelectChangedPointRegularPrism()
		{
			RegularPrismCreatePanel obj = panel as RegularPrismCreatePanel;
			// Center mode commits on the second point. After only the center, the base point moves
			// to it so the second pick is measured from the center.
			if (obj.RadioType1 == 0)
			{
				if (selectPoint.Count >= 2)
				{
					CreateRegularPrism(selectPoint[0], selectPoint[1]);
					StringCollection stringCollection = new StringCollection();
					if (((DbEntity)entity).CheckParameters(stringCollection))
					{
						FlushUpdateEntities();
					}
					else
					{
						Message.Error(stringCollection);
						CancelUpdateEntities();
					}
					Invalidate();
					entity = null;
					selectPoint.Clear();
					selectPoint.SetBasePoint();
				}
				else if (selectPoint.Count == 1)
				{
					var point = selectPoint[0].Point;
					selectPoint.SetBasePoint(point);
				}
				else
				{
					if (entity != null)
					{
						CancelUpdateEntities();
						entity = null;
						Invalidate();
					}
					selectPoint.SetBasePoint();
				}
			}
			else if (obj.RadioType1 == 1 && selectPoint.Count == 1)
			{
				CreateRegularPrism(selectPoint[0]);
				StringCollection stringCollection2 = new StringCollection();
				if (((DbEntity)entity).CheckParameters(stringCollection2))
				{
					FlushUpdateEntities();
				}
				else
				{
					Message.Error(stringCollection2);
					CancelUpdateEntities();
				}
				entity = null;
				selectPoint.Clear();
				selectPoint.SetBasePoint();
			}
			// The prompt is refreshed last because it depends on the selection count that the
			// branches above have just changed.
			SetOperationMessageRegularPrism();
		}

		public void SetOperationMessageRegularPrism()
		{
			RegularPrismCreatePanel obj = panel as RegularPrismCreatePanel;
			// The prompt depends on both radio groups and on the count. The second pick is a
			// vertex when RadioType2 is 0 and an edge point when it is 1.
			if (obj.RadioType1 == 0 && obj.RadioType2 == 0)
			{
				if (selectPoint.Count == 1)
				{
					OperationMessage = "正多角形柱の下面の頂点を指定します";
				}
				else
				{
					OperationMessage = "正多角形柱の下面の中心点を指定します";
				}
			}
			else if (obj.RadioType1 == 1)
			{
				OperationMessage = "正多角形柱を配置する位置を指定します";
			}
			else if (obj.RadioType1 == 0 && obj.RadioType2 == 1)
			{
				if (selectPoint.Count == 1)
				{
					OperationMessage = "正多角形柱の下面の辺の位置を指定します";
				}
				else
				{
					OperationMessage = "正多角形柱の下面の中心点を指定します";
				}
			}
		}

		/// <summary>
		/// One-point build. The plane's Vector is turned 90 degrees about the normal before use,
		/// and the prism is rotated about the picked point with a fresh RotateArg rather than the
		/// shared argRotate.
		/// </summary>
		public void CreateRegularPrism(SelectedPoint p1)
		{
			RegularPrism regularPrism = entity as RegularPrism;
			RegularPrismCreatePanel obj = panel as RegularPrismCreatePanel;
			if (regularPrism == null)
			{
				regularPrism = (RegularPrism)CreateEntity(typeof(RegularPrism));
			}
			regularPrism.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
			Point normal = p1.Normal;
			Point vector = p1.Vector;
			regularPrism.Normal = normal;
			regularPrism.Vector = vector;
			Matrix.ToPlane(normal, vector);
			Matrix.FromPlane(normal, vector);
			Matrix rot = Matrix.RotationV(regularPrism.Normal, 90.0);
			Point vector2 = regularPrism.Vector * rot;
			regularPrism.Vector = vector2;
			regularPrism.PenColor = DesignPanel.Color;
			regularPrism.PenWidth = DesignPanel.Width;
			regularPrism.PenPattern = DesignPanel.Pattern;
			regularPrism.Paint = DesignPanel.Paint;
			regularPrism.ArrangeBaseID = obj.ArrBasePosition;
			regularPrism.Corners = obj.Corners;
			regularPrism.Depth = obj.Depth;
			regularPrism.BasePoint = p1.Point;
			// With RadioType2 0 the panel radius is the center-to-vertex distance. Otherwise it is
			// the center-to-edge distance and is converted by dividing by cos(180/n). For n 4 and
			// radius 10 this gives 10 / cos 45 ≈ 14.14.
			if (obj.RadioType2 == 0)
			{
				regularPrism.Radius = obj.Radius;
			}
			else
			{
				double halfSector = 180.0 / (double)obj.Corners;
				regularPrism.Radius = obj.Radius / System.Math.Cos(Angle.ToRadian(halfSector));
			}
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			Matrix rotateMatrix = dialog.RotateMatrix;
			rotateArg.RotateMatrix = rotateMatrix;
			regularPrism.Rotate(rotateArg);
			regularPrism.LayerID = GetLayerIDAndFloorCheck(regularPrism.BaseFloor);
			Viewport viewport = p1.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				regularPrism.HeightFromZero = p1.Point.Z;
			}
			entity = regularPrism;
		}

		/// <summary>
		/// Two-point build: p1 is the center and p2 sets the size and turn. The plane comes from
		/// p2.
		/// </summary>
		public void CreateRegularPrism(SelectedPoint p1, SelectedPoint p2)
		{
			RegularPrism regularPrism = entity as RegularPrism;
			RegularPrismCreatePanel obj = panel as RegularPrismCreatePanel;
			if (regularPrism == null)
			{
				regularPrism = (RegularPrism)CreateEntity(typeof(RegularPrism));
			}
			var point = p1.Point;
			var point2 = p2.Point;
			regularPrism.SetCommonMode(p2.Layout, p2.Viewport, DesignPanel.ModelMode, p2.BaseFloor);
			regularPrism.Normal = p2.Normal;
			regularPrism.Vector = p2.Vector;
			// Both points are taken into the plane's coordinates and given the same Z. After that
			// only their XY offset matters for the angle and distance.
			var matrix = Matrix.ToPlane(p2.Normal, p2.Vector);
			point *= matrix;
			point2 *= matrix;
			double z = p2.Point.Z;
			point.Z = z;
			point2.Z = z;
			regularPrism.PenColor = DesignPanel.Color;
			regularPrism.PenWidth = DesignPanel.Width;
			regularPrism.PenPattern = DesignPanel.Pattern;
			regularPrism.Paint = DesignPanel.Paint;
			regularPrism.BasePoint = p1.Point;
			regularPrism.Corners = obj.Corners;
			regularPrism.Depth = obj.Depth;
			// Vertex mode turns Vector by the angle of the center-to-point direction, so a vertex
			// lands on p2. The radius is the XY distance.
			if (obj.RadioType2 == 0)
			{
				Point vector = point2 - point;
				Matrix rot = Matrix.RotationV(regularPrism.Normal, vector.AngleXY());
				Point vector2 = regularPrism.Vector * rot;
				regularPrism.Vector = vector2;
				regularPrism.Radius = point.DistanceXY(point2);
			}
			else
			{
				// Edge mode adds half a sector to the angle so p2 falls mid-edge, then scales the
				// distance by 1/cos(180/n). For a hexagon 10 away, that is 10 / cos 30 ≈ 11.55.
				Point vector3 = point2 - point;
				Point n = regularPrism.Normal;
				double halfSector = 180.0 / (double)obj.Corners;
				Matrix rot2 = Matrix.RotationV(n, vector3.AngleXY() + halfSector);
				Point vector4 = regularPrism.Vector * rot2;
				regularPrism.Vector = vector4;
				double radiusAngle = 180.0 / (double)obj.Corners;
				regularPrism.Radius = point.DistanceXY(point2) / System.Math.Cos(Angle.ToRadian(radiusAngle));
			}
			regularPrism.LayerID = GetLayerIDAndFloorCheck(regularPrism.BaseFloor);
			Viewport viewport = p2.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p2.BaseFloor))
			{
				regularPrism.HeightFromZero = p2.Point.Z;
			}
			entity = regularPrism;
		}

		/// <summary>
		/// Starting the solid resets everything through the same routine as a mode switch.
		/// </summary>
		public void OnStartPolyfaceSolid()
		{
			ModePanelChangedPolyfaceSolid();
		}

		public void OnMovePointPolyfaceSolid(SelectedPoint tempPoint)
		{
			CreatePolyfaceSolid(tempPoint);
			Invalidate();
		}

		/// <summary>
		/// Each confirmed vertex rebuilds the preview from confirmed points only and moves the base
		/// point to the newest vertex. Nothing is flushed here.
		/// </summary>
		public void OnSelectChangedPointPolyfaceSolid()
		{
			if (selectPoint.Count >= 1)
			{
				CreatePolyfaceSolid(null);
				Invalidate();
				int lastIndex = selectPoint.Count - 1;
				var point = selectPoint[lastIndex].Point;
				selectPoint.SetBasePoint(point);
			}
			else
			{
				if (entity != null)
				{
					CancelUpdateEntities();
					entity = null;
					Invalidate();
				}
				selectPoint.SetBasePoint();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rebuilds from scratch on every change to the picked lines. It first drops the rubber
		/// outline and the pending entity.
		/// </summary>
		public void OnSelectChangedLinePolyfaceSolid()
		{
			rubberItem.Clear();
			CancelUpdateEntities();
			entity = null;
			if (selectLine.Count > 0)
			{
				// cmdSelectedLineList mirrors selectLine index by index. New picks are wrapped and
				// appended after the ones already held, and extra wrappers are removed from the
				// end.
				if (cmdSelectedLineList.Count < selectLine.Count)
				{
					for (int lineIndex = cmdSelectedLineList.Count; lineIndex < selectLine.Count; lineIndex++)
					{
						MultiPointsCommand.TagSelectedLine item = new MultiPointsCommand.TagSelectedLine(selectLine[lineIndex].Points, selectLine[lineIndex].SelectPoint, selectLine[lineIndex].Bezier, modePanel.IsBezierToArc);
						cmdSelectedLineList.Add(item);
					}
				}
				else if (cmdSelectedLineList.Count > selectLine.Count)
				{
					while (cmdSelectedLineList.Count > selectLine.Count)
					{
						int index = cmdSelectedLineList.Count - 1;
						cmdSelectedLineList.RemoveAt(index);
					}
				}
				CreatePolyfaceSolid();
			}
			else
			{
				cmdSelectedLineList.Clear();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears both selections, the wrappers, the base point, the outline and any preview.
		/// Leftovers from the other mode would otherwise feed into the next build.
		/// </summary>
		public void ModePanelChangedPolyfaceSolid()
		{
			selectLine.Clear();
			cmdSelectedLineList.Clear();
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			rubberItem.Clear();
			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
			// Line mode makes selectLine the active selection, and point mode makes it
			// selectPoint. DebugPanel is enabled only in line mode.
			if (modePanel.IsSelectEntity)
			{
				SelectItem = selectLine;
				OperationMessage = "要素の線を選択して、右クリックの「確定(Enter)」を選択します。";
			}
			else
			{
				SelectItem = selectPoint;
				OperationMessage = "多角形柱の頂点の位置を指定します";
			}
			if (DebugPanel != null)
			{
				DebugPanel.Enabled = modePanel.IsSelectEntity;
			}
			GC.KeepAlive(this);
		}

		public void CheckedChangedSelectEntityPolyfaceSolid(object sender, EventArgs e)
		{
			// Maps either radio button to IsSelectEntity. Checking SelectPoint clears it, and
			// checking SelectEntity sets it. Other senders or names are ignored.
			if (sender is System.Windows.Forms.RadioButton radioButton)
			{
				string text = "SelectPoint";
				if (radioButton.Name == text)
				{
					modePanel.IsSelectEntity = !radioButton.Checked;
				}
				else
				{
					string selectEntityName = "SelectEntity";
					if (radioButton.Name == selectEntityName)
					{
						modePanel.IsSelectEntity = radioButton.Checked;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Collects the confirmed vertices in order and then the cursor point. The plane comes from
		/// the first confirmed point, or from the cursor when none is confirmed, so at least one of
		/// them must exist. The last confirmed point's viewport is passed on, or null before any
		/// point is confirmed.
		/// </summary>
		public void CreatePolyfaceSolid(SelectedPoint tempPoint)
		{
			PointArray pointArray = new PointArray();
			SelectedPoint selectedPoint;
			if (selectPoint[0] == null)
			{
				selectedPoint = tempPoint;
			}
			else
			{
				selectedPoint = selectPoint[0];
			}
			int pointIndex = 0;
			if (0 < selectPoint.Count)
			{
				do
				{
					var point = selectPoint[pointIndex].Point;
					pointArray.Add(point);
					pointIndex++;
				}
				while (pointIndex < selectPoint.Count);
			}
			if (tempPoint != null)
			{
				pointArray.Add(tempPoint.Point);
			}
			SelectedPoint selectedPoint2 = null;
			if (selectPoint.Count > 0)
			{
				int lastIndex = selectPoint.Count - 1;
				selectedPoint2 = selectPoint[lastIndex];
			}
			if (selectedPoint2 == null)
			{
				SetPolyfaceSolidEntity(pointArray, null, selectedPoint.Layout, selectedPoint.Viewport, selectedPoint.Normal, selectedPoint.Vector, null);
			}
			else
			{
				SetPolyfaceSolidEntity(pointArray, null, selectedPoint.Layout, selectedPoint.Viewport, selectedPoint.Normal, selectedPoint.Vector, selectedPoint2.Viewport);
			}
		}

		/// <summary>
		/// Builds the solid from the picked lines. CreateMultiPoints turns the wrappers into one
		/// vertex list and fills `list` with a type for each vertex.
		/// </summary>
		public void CreatePolyfaceSolid()
		{
			Is3D = true;
			List<PolyfaceSolidVertexType> list = new List<PolyfaceSolidVertexType>();
			PointArray pointArray = CreateMultiPoints(cmdSelectedLineList, selectLine[selectLine.Count - 1].Viewport, list);
			// sp stays at the default point unless the first line's entity is still found in the
			// drawing, in which case its base point is used.
			Point sp = default(Point);
			if (selectLine[0].Entity != null)
			{
				DbEntity dbEntity = selectLine[0].Entity;
				Entity entity2 = FindEntity(dbEntity.ID) as Entity;
				if (entity2 != null)
				{
					sp = entity2.BasePoint;
				}
			}
			// A line picked on a layout's paper has no viewport: the paper's plane (normal Z,
			// vector X) stands in for the drawing plane, as the other commands turn about Z there.
			Point drawingPlaneNormal = selectLine[0].Viewport?.DrawingPlaneNormal ?? Point.ZVector;
			Point normal = selectLine[0].Viewport?.Normal ?? Point.ZVector;
			// Each vertex is replaced by the result of Plane.Project with sp, the drawing-plane
			// normal and the view normal.
			for (int i = 0; i < pointArray.Count; i++)
			{
				Point p = pointArray[i];
				Point sp2 = Plane.Project(sp, drawingPlaneNormal, p, normal);
				pointArray[i] = sp2;
			}
			Point drawingPlaneVector = selectLine[0].Viewport?.DrawingPlaneVector ?? Point.XVector;
			Point drawingPlaneNormal2 = drawingPlaneNormal;
			Viewport viewport = selectLine[selectLine.Count - 1].Viewport;
			Viewport viewport2 = selectLine[selectLine.Count - 1].Viewport;
			SetPolyfaceSolidEntity(pointArray, list, selectLine[selectLine.Count - 1].Layout, viewport, drawingPlaneNormal2, drawingPlaneVector, viewport2);
			// A closed outline of the same vertices is shown as the rubber item with fixed pen
			// values.
			Polyline polyline = new Polyline();
			polyline.PenColor = 7;
			polyline.PenPattern = 2;
			polyline.PenWidth = 1;
			polyline.Closed = true;
			polyline.Points.Add(pointArray);
			rubberItem.Clear();
			rubberItem.Add((IPrimitive)polyline);
			// The outline is tied to the last line's viewport by name, with layout ID 0. Failing
			// that it goes on the last line's layout. With neither, the rubber item's placement is
			// left as it was.
			if (selectLine[selectLine.Count - 1].Viewport != null)
			{
				rubberItem.LayoutID = 0u;
				Viewport viewport3 = selectLine[selectLine.Count - 1].Viewport;
				rubberItem.ViewportName = viewport3.Name;
			}
			else if (selectLine[selectLine.Count - 1].Layout != null)
			{
				Layout layout = selectLine[selectLine.Count - 1].Layout;
				rubberItem.LayoutID = layout.ID;
			}
			rubberItem.Visible = true;
		}
	}
}
