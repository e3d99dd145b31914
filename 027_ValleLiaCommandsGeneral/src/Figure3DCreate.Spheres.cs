/*
 * Builds half cylinders, spheres, lenses and half ellipsoids from picked points, as one part of a
 * multi-point creation command. Each shape follows the same cycle: mouse-move handlers rebuild a
 * preview in the shared `entity` field, and select-changed handlers run `CheckParameters` on it.
 * If the check passes the entity is flushed into the drawing, otherwise it is cancelled. Either
 * way `entity` is reset to null and the picks are cleared, so the next pick starts a new object.
 * Sphere creation has four input modes chosen by the panel's `RadioType`, and mode 3 also draws
 * rubber-band points, lines and candidate circles.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Collections.Specialized;
using Circle = ValleLia.Math.Circle;
using Point = ValleLia.Math.Point;
using CylinderHalf = ValleLia.Entities.General.CylinderHalf;
using EllipsoidHalf = ValleLia.Entities.General.EllipsoidHalf;
using Lens = ValleLia.Entities.General.Lens;
using Sphere = ValleLia.Entities.General.Sphere;

namespace ValleLia.Commands.General
{
	public partial class Figure3DCreate : MultiPointsCommand
	{
		/// <summary>
		/// Places a half cylinder at one picked point using the panel's radius and depth, then
		/// turns it about that point by the dialog's rotation matrix. An entity left over from an
		/// earlier mouse move is reused, so repeated calls update one preview instead of creating
		/// new objects.
		/// </summary>
		public void CreateCylinderHalfOnePoint(SelectedPoint p1)
		{
			CylinderHalf cylinderHalf = entity as CylinderHalf;
			RotateArg rotateArg;
			if (cylinderHalf == null)
			{
				cylinderHalf = (CylinderHalf)CreateEntity(typeof(CylinderHalf));
			}
			CylinderHalfCreatePanel cylinderHalfCreatePanel = panel as CylinderHalfCreatePanel;
			Viewport viewport;
			Matrix matrix;
			string baseFloor = p1.BaseFloor;
			Viewport viewport2 = p1.Viewport;
			Layout layout = p1.Layout;
			cylinderHalf.SetCommonMode(layout, viewport2, base.DesignPanel.ModelMode, baseFloor);
			cylinderHalf.ArrangeBaseID = cylinderHalfCreatePanel.ArrBasePosition;
			cylinderHalf.PenColor = base.DesignPanel.Color;
			cylinderHalf.PenWidth = base.DesignPanel.Width;
			cylinderHalf.PenPattern = base.DesignPanel.Pattern;
			cylinderHalf.Paint = base.DesignPanel.Paint;
			cylinderHalf.Normal = p1.Normal;
			cylinderHalf.Vector = p1.Vector;
			cylinderHalf.Radius = cylinderHalfCreatePanel.Radius;
			cylinderHalf.Depth = cylinderHalfCreatePanel.Depth;
			cylinderHalf.BasePoint = p1.Point;
			rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			matrix = dialog.RotateMatrix;
			rotateArg.RotateMatrix = matrix;
			cylinderHalf.Rotate(rotateArg);
			// The layer is looked up only after `SetCommonMode` has set `BaseFloor`, because the
			// lookup takes the floor as its key.
			cylinderHalf.LayerID = GetLayerIDAndFloorCheck(cylinderHalf.BaseFloor);
			viewport = p1.Viewport;
			// The height is taken from the picked point's Z only when the viewport revises point
			// heights and the point carries a base floor; otherwise `HeightFromZero` keeps its
			// previous value.
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				cylinderHalf.HeightFromZero = p1.Point.Z;
			}
			entity = cylinderHalf;
		}

		/// <summary>
		/// Sizes a half cylinder from two picks: the first is the base point, and the distance to
		/// the second, measured in p2's plane, becomes the radius.
		/// </summary>
		public void CreateCylinderHalfTwoPoint(SelectedPoint p1, SelectedPoint p2)
		{
			CylinderHalf cylinderHalf = entity as CylinderHalf;
			CylinderHalfCreatePanel cylinderHalfCreatePanel = panel as CylinderHalfCreatePanel;
			Point normal = p2.Normal;
			// The double cross product keeps only the part of p2 − p1 that lies in the plane. With
			// normal (0,0,1) and p2 − p1 = (3,4,5), the first product is (−4,3,0)/5, and the
			// second gives the direction (0.6,0.8,0).
			Point vector = Point.Cross(Point.Cross(normal, p2.Point - p1.Point).UnitVector(), normal).UnitVector();
			// When the two points differ only along the normal, the in-plane direction is near
			// zero, so the second point's own vector is used instead.
			if (vector.IsNear())
			{
				vector = p2.Vector;
			}
			Matrix matrix = Matrix.ToPlane(normal, vector);
			Point planePoint1 = p1.Point * matrix;
			Point planePoint2 = p2.Point * matrix;
			Point planeTarget = p2.Point * matrix;
			// Both plane points share p2's plane Z, so the radius ignores any offset along the
			// normal. In the example above the radius is 5, not the full distance of about 7.07.
			planePoint1.Z = planeTarget.Z;
			planeTarget = p2.Point * matrix;
			planePoint2.Z = planeTarget.Z;
			if (cylinderHalf == null)
			{
				cylinderHalf = (CylinderHalf)CreateEntity(typeof(CylinderHalf));
			}
			Layout layout = p2.Layout;
			Viewport viewport = p2.Viewport;
			string text = p2.BaseFloor;
			cylinderHalf.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, text);
			cylinderHalf.PenColor = base.DesignPanel.Color;
			cylinderHalf.PenWidth = base.DesignPanel.Width;
			cylinderHalf.PenPattern = base.DesignPanel.Pattern;
			cylinderHalf.Paint = base.DesignPanel.Paint;
			cylinderHalf.Normal = normal;
			cylinderHalf.Vector = vector;
			cylinderHalf.Radius = planePoint2.Distance(planePoint1);
			cylinderHalf.Depth = cylinderHalfCreatePanel.Depth;
			cylinderHalf.BasePoint = p1.Point;
			cylinderHalf.LayerID = GetLayerIDAndFloorCheck(cylinderHalf.BaseFloor);
			viewport = p2.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p2.BaseFloor))
			{
				cylinderHalf.HeightFromZero = p2.Point.Z;
			}
			entity = cylinderHalf;
		}

		/// <summary>
		/// Sets up sphere input. Points snap to world coordinates only in mode 1, where a single
		/// click places a sphere of the panel's radius.
		/// </summary>
		public void OnStartSphere()
		{
			SphereCreatePanel sphereCreatePanel = panel as SphereCreatePanel;
			SetOperationMessageSphere();
			selectPoint.PointOnWorldMode = ((sphereCreatePanel.RadioType == 1) ? true : false);
			selectPoint.Panel.AnglePitch = "15";
		}

		/// <summary>
		/// Rebuilds the sphere preview for the cursor position. Mode 1 follows the cursor directly,
		/// mode 3 draws rubber geometry through the picked points, and modes 0 and 2 size the
		/// sphere from the first pick to the cursor.
		/// </summary>
		public void OnMovePointSphere(SelectedPoint tempItem)
		{
			SphereCreatePanel sphereCreatePanel = panel as SphereCreatePanel;
			if (sphereCreatePanel.RadioType == 1)
			{
				CreateSphereByCenterPointRadius(tempItem);
				Invalidate();
				return;
			}
			if (sphereCreatePanel.RadioType == 3)
			{
				// The rubber items are cleared on every move so that only the current cursor's
				// construction is shown.
				rubberItem.Clear();
				if (selectPoint.Count >= 1)
				{
					rubberItem.Visible = true;
					Viewport viewport;
					if (base.DrawingMode == DrawingMode.Model)
					{
						// After two picks, the second pick's viewport is the reference. Before
						// that, the cursor's own viewport is used, so the viewport comparison
						// further down always matches.
						viewport = ((selectPoint.Count == 2) ? selectPoint[1].Viewport : tempItem.Viewport);
						rubberItem.LayoutID = 0u;
						if (base.DesignPanel.ModelMode == ModelMode.Normal)
						{
							rubberItem.ViewportName = null;
						}
						else if (base.DesignPanel.ModelMode == ModelMode.Single && viewport.CommonTopPlane && tempItem.Viewport.CommonTopPlane)
						{
							// When both viewports are common top planes in single mode, the rubber
							// is tied to a fixed shared viewport name instead of one viewport's
							// name.
							rubberItem.ViewportName = "#####_CommonTopPlane_$$$$$";
						}
						else
						{
							// In the remaining model modes nothing is drawn while the cursor is in
							// a different viewport from the reference.
							if (tempItem.Viewport.ID != viewport.ID)
							{
								return;
							}
							rubberItem.ViewportName = viewport.Name;
						}
					}
					else
					{
						rubberItem.LayoutID = tempItem.Layout.ID;
						rubberItem.ViewportName = null;
					}
					Point point = selectPoint[0].Point;
					AddRubberPoint(null, point);
					Circle circle;
					Circle circleByPassPoint;
					double distance;
					double distance2;
					// With both passing points known, two circles of the panel radius pass through
					// them, one on each side of the chord. The cursor's distance to each decides
					// the choice: the nearer circle becomes the preview entity, and the other is
					// drawn as a rubber sphere.
					if (selectPoint.Count >= 2)
					{
						circleByPassPoint = GetCircleByPassPoint(selectPoint[0], selectPoint[1], reverse: false);
						circle = GetCircleByPassPoint(selectPoint[0], selectPoint[1], reverse: true);
						distance = GetDistance(circleByPassPoint, tempItem);
						distance2 = GetDistance(circle, tempItem);
						point = selectPoint[1].Point;
						AddRubberPoint(null, point);
						point = selectPoint[1].Point;
						Point point2 = selectPoint[0].Point;
						AddRubberLine(null, point2, point);
						if (distance <= distance2)
						{
							AddRubberSphereByCircle(null, circle);
							CreateSphereByCircle(tempItem.Layout, tempItem.Viewport, circleByPassPoint);
						}
						else
						{
							AddRubberSphereByCircle(null, circleByPassPoint);
							CreateSphereByCircle(tempItem.Layout, tempItem.Viewport, circle);
						}
						if (entity != null)
						{
							// The preview takes the same pen colour value, 1003, as the rubber
							// primitives below.
							entity.PenColor = 1003;
						}
					}
					else
					{
						// With only one pick, the preview circle passes through that pick and the
						// cursor, always on the non-reversed side.
						point = selectPoint[0].Point;
						AddRubberLine(null, point, tempItem.Point);
						Circle circle2 = GetCircleByPassPoint(selectPoint[0], tempItem, reverse: false);
						CreateSphereByCircle(tempItem.Layout, tempItem.Viewport, circle2);
					}
				}
			}
			else if (selectPoint.Count >= 1)
			{
				CreateSphereByTwoPoint(selectPoint[0], tempItem);
				Invalidate();
			}
		}

		/// <summary>
		/// Handles a change in the picked points for spheres. Depending on the mode and pick count,
		/// it commits, validates, rejects or resets the construction, then refreshes the prompt.
		/// </summary>
		public void OnSelectChangedPointSphere()
		{
			SphereCreatePanel sphereCreatePanel = panel as SphereCreatePanel;
			if (sphereCreatePanel.RadioType == 1)
			{
				if (selectPoint.Count >= 1)
				{
					CreateSphereByCenterPointRadius(selectPoint[0]);
					StringCollection collection = new StringCollection();
					// Validation errors are collected into the string collection and shown
					// together; a failed entity is cancelled rather than added.
					if (((DbEntity)entity).CheckParameters(collection))
					{
						FlushUpdateEntities();
					}
					else
					{
						Message.Error(collection);
						CancelUpdateEntities();
					}
					Invalidate();
					// Clearing the entity and the picks after a commit makes the next click start
					// a new sphere rather than edit the one just added.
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
			else if (sphereCreatePanel.RadioType == 3)
			{
				// The Revise and Search settings were switched off after the second pick in mode
				// 3, so they are restored here before the next pick is handled.
				if (restoreRevise)
				{
					restoreRevise = false;
					selectPoint.Panel.Revise = reviseBackup;
					selectPoint.Panel.Search = searchBackup;
				}
				if (selectPoint.Count == 3)
				{
					if (base.DrawingMode == DrawingMode.Model)
					{
						if (base.DesignPanel.ModelMode == ModelMode.Single)
						{
							// A third pick that breaks viewport consistency with the second is
							// dropped with `Back()`, leaving two picks so the user can choose the
							// orientation again. In single mode this happens when only the second
							// pick is on a common top plane; in multi mode it happens when the
							// viewport IDs differ.
							if (selectPoint[1].Viewport.CommonTopPlane && !selectPoint[2].Viewport.CommonTopPlane)
							{
								selectPoint.Back();
								return;
							}
						}
						else if (base.DesignPanel.ModelMode == ModelMode.Multi)
						{
							Viewport viewport = selectPoint[2].Viewport;
							if (selectPoint[1].Viewport.ID != viewport.ID)
							{
								selectPoint.Back();
								return;
							}
						}
					}
					Circle circleByPassPoint = GetCircleByPassPoint(selectPoint[0], selectPoint[1], reverse: false);
					Circle circleByPassPoint2 = GetCircleByPassPoint(selectPoint[0], selectPoint[1], reverse: true);
					// The third pick only chooses which of the two candidate circles to use. Ties
					// go to the non-reversed circle.
					double distance = GetDistance(circleByPassPoint, selectPoint[2]);
					if (distance <= GetDistance(circleByPassPoint2, selectPoint[2]))
					{
						Viewport viewport2 = selectPoint[2].Viewport;
						CreateSphereByCircle(selectPoint[2].Layout, viewport2, circleByPassPoint);
					}
					else
					{
						Viewport viewport3 = selectPoint[2].Viewport;
						CreateSphereByCircle(selectPoint[2].Layout, viewport3, circleByPassPoint2);
					}
					StringCollection collection2 = new StringCollection();
					if (((DbEntity)entity).CheckParameters(collection2))
					{
						FlushUpdateEntities();
					}
					else
					{
						Message.Error(collection2);
						CancelUpdateEntities();
					}
					entity = null;
					selectPoint.Clear();
					selectPoint.SetBasePoint();
					rubberItem.Clear();
				}
				else if (selectPoint.Count == 2)
				{
					// Two points can lie on a circle of radius r only if they are at most 2r
					// apart. This check also keeps the square root in `GetCircleByPassPoint`
					// non-negative. For example, with r = 5, points 10 apart are accepted and
					// points 10.1 apart are rejected.
					if (selectPoint[0].Point.Distance(selectPoint[1].Point) <= sphereCreatePanel.Radius * 2.0)
					{
						restoreRevise = true;
						reviseBackup = selectPoint.Panel.Revise;
						searchBackup = selectPoint.Panel.Search;
						// The third pick only gives a direction, so point revision and search are
						// turned off for it. The previous values are kept for restoration.
						selectPoint.Panel.Revise = false;
						selectPoint.Panel.Search = false;
					}
					else
					{
						Message.Error("２点の距離が直径を超えています");
						if (entity != null)
						{
							CancelUpdateEntities();
							entity = null;
						}
						// An over-long chord discards both picks and any preview, so input starts
						// again from the first point.
						selectPoint.Clear();
					}
					selectPoint.SetBasePoint();
				}
				else if (selectPoint.Count == 1)
				{
					Point point3 = selectPoint[0].Point;
					// The first pick becomes the base point for relative input of the second.
					selectPoint.SetBasePoint(point3);
				}
				else
				{
					selectPoint.SetBasePoint();
					if (entity != null)
					{
						CancelUpdateEntities();
						entity = null;
					}
				}
			}
			else if (selectPoint.Count >= 2)
			{
				// Modes 0 and 2 commit once two points exist, sizing the sphere as
				// `CreateSphereByTwoPoint` does.
				CreateSphereByTwoPoint(selectPoint[0], selectPoint[1]);
				StringCollection collection3 = new StringCollection();
				if (((DbEntity)entity).CheckParameters(collection3))
				{
					FlushUpdateEntities();
				}
				else
				{
					Message.Error(collection3);
					CancelUpdateEntities();
				}
				Invalidate();
				entity = null;
				selectPoint.Clear();
			}
			else if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
			SetOperationMessageSphere();
		}

		/// <summary>
		/// Builds a sphere from two picks. Both points are mapped into p2's plane and given a
		/// common Z, so the radius is a purely in-plane distance.
		/// </summary>
		public void CreateSphereByTwoPoint(SelectedPoint p1, SelectedPoint p2)
		{
			Sphere sphere = entity as Sphere;
			if (sphere == null)
			{
				sphere = (Sphere)CreateEntity(typeof(Sphere));
			}
			SphereCreatePanel sphereCreatePanel = panel as SphereCreatePanel;
			Point point = p1.Point;
			Point point2 = p2.Point;
			Matrix matrix = Matrix.ToPlane(p2.Normal, p2.Vector);
			point = point * matrix;
			point2 = point2 * matrix;
			double z = p2.Point.Z;
			point.Z = z;
			point2.Z = z;
			string text = p2.BaseFloor;
			Viewport viewport = p2.Viewport;
			Layout layout = p2.Layout;
			sphere.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, text);
			sphere.Vector = p2.Vector;
			sphere.Normal = p2.Normal;
			sphere.PenColor = base.DesignPanel.Color;
			sphere.PenWidth = base.DesignPanel.Width;
			sphere.PenPattern = base.DesignPanel.Pattern;
			sphere.Paint = base.DesignPanel.Paint;
			// In mode 0 the first pick is the centre and the second lies on the surface: picks
			// (0,0,0) and (3,4,0) give radius 5. In mode 2 the picks are opposite ends of a
			// diameter: picks (0,0,0) and (4,0,0) give centre (2,0,0) and radius 2. Any other mode
			// leaves the centre and radius unchanged.
			if (sphereCreatePanel.RadioType == 0)
			{
				sphere.BasePoint = p1.Point;
				sphere.Radius = point.DistanceXY(point2);
			}
			else if (sphereCreatePanel.RadioType == 2)
			{
				// The centre is the world midpoint, while the radius uses the in-plane distance,
				// so any separation along the normal moves the centre but does not change the
				// size.
				Point basePoint = (p1.Point + p2.Point) * 0.5;
				sphere.BasePoint = basePoint;
				sphere.Radius = point.DistanceXY(point2) * 0.5;
			}
			sphere.LayerID = GetLayerIDAndFloorCheck(sphere.BaseFloor);
			viewport = p2.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p2.BaseFloor))
			{
				sphere.HeightFromZero = p2.Point.Z;
			}
			entity = sphere;
		}

		/// <summary>
		/// Places a sphere with its centre at the picked point and the panel's radius. The centre
		/// and radius are set only when the panel is in mode 1.
		/// </summary>
		public void CreateSphereByCenterPointRadius(SelectedPoint p0)
		{
			Sphere sphere = entity as Sphere;
			if (sphere == null)
			{
				sphere = (Sphere)CreateEntity(typeof(Sphere));
			}
			SphereCreatePanel sphereCreatePanel = panel as SphereCreatePanel;
			Layout layout = p0.Layout;
			Viewport viewport = p0.Viewport;
			string baseFloor = p0.BaseFloor;
			sphere.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			sphere.Vector = p0.Vector;
			sphere.Normal = p0.Normal;
			sphere.PenColor = base.DesignPanel.Color;
			sphere.PenWidth = base.DesignPanel.Width;
			sphere.PenPattern = base.DesignPanel.Pattern;
			sphere.Paint = base.DesignPanel.Paint;
			if (sphereCreatePanel.RadioType == 1)
			{
				sphere.BasePoint = p0.Point;
				sphere.Radius = sphereCreatePanel.Radius;
			}
			sphere.LayerID = GetLayerIDAndFloorCheck(sphere.BaseFloor);
			viewport = p0.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p0.BaseFloor))
			{
				sphere.HeightFromZero = p0.Point.Z;
			}
			entity = sphere;
		}

		/// <summary>
		/// Turns a computed circle into a sphere with the same centre, radius and orientation. The
		/// base floor and height come from the height panel rather than from a picked point.
		/// </summary>
		public void CreateSphereByCircle(Layout layout, Viewport viewport, Circle circle)
		{
			Sphere sphere = entity as Sphere;
			if (sphere == null)
			{
				sphere = (Sphere)CreateEntity(typeof(Sphere));
			}
			string baseFloor;
			if (HeightPanel.IsEnabledHeight)
			{
				baseFloor = HeightPanel.BaseFloor;
			}
			else
			{
				// Without an enabled height panel the floor is empty, so the height correction
				// below is skipped.
				baseFloor = "";
			}
			sphere.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			sphere.LayerID = GetLayerID();
			sphere.PenColor = base.DesignPanel.Color;
			sphere.PenWidth = base.DesignPanel.Width;
			sphere.PenPattern = base.DesignPanel.Pattern;
			sphere.Paint = base.DesignPanel.Paint;
			sphere.Normal = circle.Normal;
			sphere.Vector = circle.Vector;
			sphere.BasePoint = circle.Center;
			sphere.Radius = circle.Radius;
			sphere.LayerID = GetLayerIDAndFloorCheck(sphere.BaseFloor);
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(sphere.BaseFloor))
			{
				sphere.HeightFromZero = HeightPanel.HeightFromZero;
			}
			entity = sphere;
		}

		/// <summary>
		/// Chooses the prompt from the mode and the number of picks. In modes 0 and 2 a count of
		/// two or more shows the first prompt again, because the next click starts a new sphere.
		/// </summary>
		public void SetOperationMessageSphere()
		{
			SphereCreatePanel sphereCreatePanel = panel as SphereCreatePanel;
			if (sphereCreatePanel.RadioType == 0)
			{
				if (selectPoint.Count == 0)
				{
					base.OperationMessage = "球の中心点を指定します";
				}
				if (selectPoint.Count == 1)
				{
					base.OperationMessage = "球の円周上の位置を指定します";
				}
				if (selectPoint.Count >= 2)
				{
					base.OperationMessage = "球の中心点を指定します";
				}
			}
			else if (sphereCreatePanel.RadioType == 1)
			{
				base.OperationMessage = "球を配置する位置を指定します";
			}
			else if (sphereCreatePanel.RadioType == 2)
			{
				if (selectPoint.Count == 0)
				{
					base.OperationMessage = "球の円周上の位置を２ヶ所､指定します。最初の位置を指定します";
				}
				if (selectPoint.Count == 1)
				{
					base.OperationMessage = "球の円周上の位置を２ヶ所､指定します。もう一方の位置を指定します";
				}
				if (selectPoint.Count >= 2)
				{
					base.OperationMessage = "球の円周上の位置を２ヶ所､指定します。最初の位置を指定します";
				}
			}
			else if (sphereCreatePanel.RadioType == 3)
			{
				if (selectPoint.Count == 2)
				{
					base.OperationMessage = "球の向きを指定します";
				}
				else
				{
					base.OperationMessage = "通過する２点を指定します";
				}
			}
		}

		/// <summary>
		/// Finds the circle of the panel radius through two picks, lying in p2's plane. Its centre
		/// sits on the perpendicular bisector of the chord, on the side chosen by `reverse`.
		/// </summary>
		public Circle GetCircleByPassPoint(SelectedPoint p1, SelectedPoint p2, bool reverse)
		{
			SphereCreatePanel sphereCreatePanel = panel as SphereCreatePanel;
			Point point = (p1.Point + p2.Point) / 2.0;
			Point direction = p2.Point - p1.Point;
			// The offset must be perpendicular to the chord. Crossing the chord with the normal
			// gives that, unless the chord runs along the normal; in that case the view vector is
			// crossed instead.
			Point offsetDirection = (direction.IsParallel(p2.Normal) ? Point.Cross(direction, p2.Vector).UnitVector() : Point.Cross(direction, p2.Normal).UnitVector());
			double radius = sphereCreatePanel.Radius;
			double halfChord = point.Distance(p1.Point);
			// By Pythagoras the centre lies √(r² − h²) from the chord's midpoint. With r = 5 and
			// points 6 apart, h = 3 and the offset is 4, so the two candidate centres lie 4 units
			// either side of the midpoint.
			double offsetLength = System.Math.Sqrt(radius * radius - halfChord * halfChord);
			Matrix matrix = Matrix.ToPlane(p2.Normal, p2.Vector);
			Point planeDirection = offsetDirection * matrix;
			double y = planeDirection.Y;
			// The side is fixed by the sign of the offset in plane coordinates. With `reverse`
			// false, Y is made non-negative; with `reverse` true it is made non-positive. When Y
			// is near zero, X decides instead, so the two calls mirror each other across the
			// chord.
			if (!Calc.IsNearZero(y))
			{
				if (y < 0.0 && !reverse)
				{
					offsetDirection.Reverse();
				}
				else if (y > 0.0 && reverse)
				{
					offsetDirection.Reverse();
				}
			}
			else
			{
				double x = planeDirection.X;
				if (!Calc.IsNearZero(x))
				{
					if (x < 0.0 && !reverse)
					{
						offsetDirection.Reverse();
					}
					else if (x > 0.0 && reverse)
					{
						offsetDirection.Reverse();
					}
				}
			}
			Circle result = default(Circle);
			result.Normal = p2.Normal;
			result.Vector = p2.Vector;
			Point offset = offsetDirection * offsetLength;
			Point center = point + offset;
			result.Center = center;
			result.Radius = radius;
			return result;
		}

		/// <summary>
		/// Measures how far a picked point is from a circle's outline, in the viewport's transform,
		/// or in the point's plane when there is no viewport. The result is the in-plane distance
		/// between the point and its projection onto the circle.
		/// </summary>
		public double GetDistance(Circle circle, SelectedPoint p)
		{
			Matrix matrix = default(Matrix);
			Viewport viewport = p.Viewport;
			if (viewport != null)
			{
				matrix = viewport.TransformMatrix;
			}
			else
			{
				Matrix planeMatrix = Matrix.ToPlane(p.Normal, p.Vector);
				matrix = planeMatrix;
			}
			Point center = circle.Center * matrix;
			Point point = p.Point * matrix;
			Point planeCenter = center;
			Circle circle2 = circle;
			// The copy takes the point's orientation and the transformed centre, so the projection
			// and the point are compared in the same frame.
			circle2.Normal = p.Normal;
			circle2.Vector = p.Vector;
			circle2.Center = planeCenter;
			Point projected = circle2.Project(point);
			double result = projected.DistanceXY(point);
			return result;
		}

		/// <summary>
		/// A lens needs one click; its size comes from the panel, and points snap to world
		/// coordinates.
		/// </summary>
		public void OnStartLens()
		{
			base.OperationMessage = "レンズ形を配置する位置を指定します";
			selectPoint.PointOnWorldMode = true;
		}

		/// <summary>
		/// The last cursor point is stored before the preview is rebuilt at it.
		/// </summary>
		public void OnMovePointLens(SelectedPoint tempItem)
		{
			tempSelectedPoint = tempItem;
			CreateLens(tempItem);
			Invalidate();
		}

		/// <summary>
		/// One pick commits the lens after validation. With no picks, any leftover preview is
		/// cancelled.
		/// </summary>
		public void OnSelectChangedPointLens()
		{
			if (selectPoint.Count >= 1)
			{
				CreateLens(selectPoint[0]);
				StringCollection collection = new StringCollection();
				if (((DbEntity)entity).CheckParameters(collection))
				{
					FlushUpdateEntities();
				}
				else
				{
					Message.Error(collection);
					CancelUpdateEntities();
				}
				Invalidate();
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
		/// Places a lens at the pick, with the panel's radius and height as its depth, and applies
		/// the dialog's rotation about that point.
		/// </summary>
		public void CreateLens(SelectedPoint p1)
		{
			Lens lens = entity as Lens;
			if (lens == null)
			{
				lens = (Lens)CreateEntity(typeof(Lens));
			}
			LensCreatePanel lensCreatePanel = panel as LensCreatePanel;
			Layout layout = p1.Layout;
			Viewport viewport = p1.Viewport;
			string text = p1.BaseFloor;
			lens.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, text);
			lens.PenColor = base.DesignPanel.Color;
			lens.PenWidth = base.DesignPanel.Width;
			lens.PenPattern = base.DesignPanel.Pattern;
			lens.Paint = base.DesignPanel.Paint;
			lens.Normal = p1.Normal;
			lens.Vector = p1.Vector;
			lens.Radius = lensCreatePanel.Radius;
			lens.Depth = lensCreatePanel.Height;
			lens.BasePoint = p1.Point;
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			Matrix matrix = dialog.RotateMatrix;
			rotateArg.RotateMatrix = matrix;
			RotateArg args = rotateArg;
			lens.Rotate(args);
			lens.LayerID = GetLayerIDAndFloorCheck(lens.BaseFloor);
			viewport = p1.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				lens.HeightFromZero = p1.Point.Z;
			}
			entity = lens;
		}

		/// <summary>
		/// A half ellipsoid also needs one click, and points snap to world coordinates.
		/// </summary>
		public void OnStartEllipsoidHalf()
		{
			base.OperationMessage = "半楕円体を配置する位置を指定します";
			selectPoint.PointOnWorldMode = true;
		}

		public void OnMovePointEllipsoidHalf(SelectedPoint tempItem)
		{
			tempSelectedPoint = tempItem;
			CreateEllipsoidHalf(tempItem);
			Invalidate();
		}

		/// <summary>
		/// Commits or cancels the half ellipsoid in the same way the lens handler does.
		/// </summary>
		public void OnSelectChangedPointEllipsoidHalf()
		{
			if (selectPoint.Count >= 1)
			{
				CreateEllipsoidHalf(selectPoint[0]);
				StringCollection collection = new StringCollection();
				if (((DbEntity)entity).CheckParameters(collection))
				{
					FlushUpdateEntities();
				}
				else
				{
					Message.Error(collection);
					CancelUpdateEntities();
				}
				Invalidate();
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
		/// Places a half ellipsoid at the pick. The radius, height and straight value come from the
		/// panel, and the result is turned about the pick by the dialog's rotation.
		/// </summary>
		public void CreateEllipsoidHalf(SelectedPoint p1)
		{
			EllipsoidHalf ellipsoidHalf = entity as EllipsoidHalf;
			if (ellipsoidHalf == null)
			{
				ellipsoidHalf = (EllipsoidHalf)CreateEntity(typeof(EllipsoidHalf));
			}
			EllipsoidHalfCreatePanel ellipsoidHalfCreatePanel = panel as EllipsoidHalfCreatePanel;
			Layout layout = p1.Layout;
			Viewport viewport = p1.Viewport;
			string text = p1.BaseFloor;
			ellipsoidHalf.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, text);
			ellipsoidHalf.PenColor = base.DesignPanel.Color;
			ellipsoidHalf.PenWidth = base.DesignPanel.Width;
			ellipsoidHalf.PenPattern = base.DesignPanel.Pattern;
			ellipsoidHalf.Paint = base.DesignPanel.Paint;
			ellipsoidHalf.Normal = p1.Normal;
			ellipsoidHalf.Vector = p1.Vector;
			ellipsoidHalf.Radius = ellipsoidHalfCreatePanel.Radius;
			ellipsoidHalf.Depth = ellipsoidHalfCreatePanel.Height;
			ellipsoidHalf.Straight = ellipsoidHalfCreatePanel.Straight;
			ellipsoidHalf.BasePoint = p1.Point;
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			Matrix matrix = dialog.RotateMatrix;
			rotateArg.RotateMatrix = matrix;
			RotateArg args = rotateArg;
			ellipsoidHalf.Rotate(args);
			ellipsoidHalf.LayerID = GetLayerIDAndFloorCheck(ellipsoidHalf.BaseFloor);
			viewport = p1.Viewport;
			if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
			{
				ellipsoidHalf.HeightFromZero = p1.Point.Z;
			}
			entity = ellipsoidHalf;
		}

		/// <summary>
		/// Adds a dotted rubber marker. With a viewport the location is converted to paper
		/// coordinates; the calls above pass null, so world coordinates are used as they are.
		/// </summary>
		public void AddRubberPoint(Viewport viewport, Point p)
		{
			ValleLia.Primitives.Point point = new ValleLia.Primitives.Point();
			point.PenColor = 1003;
			point.PenPattern = 1;
			point.PenWidth = 1;
			point.Type = PointMark.Type.Dots;
			if (viewport != null)
			{
				Point point2 = viewport.PointToPaper(p);
				point.Location = point2;
			}
			else
			{
				point.Location = p;
			}
			rubberItem.Add(point);
		}

		/// <summary>
		/// Adds a rubber line with pen pattern 2. The endpoints are converted to paper coordinates
		/// only when a viewport is given.
		/// </summary>
		public void AddRubberLine(Viewport viewport, Point sp, Point ep)
		{
			ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
			line.PenColor = 1003;
			line.PenPattern = 2;
			line.PenWidth = 1;
			if (viewport != null)
			{
				Point point = viewport.PointToPaper(sp);
				line.Shape.S = point;
				Point point2 = viewport.PointToPaper(ep);
				line.Shape.E = point2;
			}
			else
			{
				line.Shape.S = sp;
				line.Shape.E = ep;
			}
			rubberItem.Add(line);
		}
	}
}
