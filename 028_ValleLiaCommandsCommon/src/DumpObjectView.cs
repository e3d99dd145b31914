/*
 * Shows, in the current viewport, the geometry behind the properties picked in a dump-object
 * panel. It does this in two steps. OnInitialize finds the panel whose PanelGuid matches the Guid
 * in args[1]. It turns each selected value into a list of drawing primitives, stored in the
 * primitives field. OnStart then draws those lists. Axes become rubber items, and other primitives
 * become temporary blinking entities, each with a magenta name label. OnEnd removes the rubber,
 * stops the blinking and, only if entities were made, calls Undo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using Rectangle = ValleLia.Math.Rectangle;
using Circle = ValleLia.Math.Circle;
using Ellipse = ValleLia.Math.Ellipse;
using Arc = ValleLia.Math.Arc;
using EllipseArc = ValleLia.Math.EllipseArc;
using Box = ValleLia.Math.Box;
using Plane = ValleLia.Math.Plane;
using Polyface = ValleLia.Math.Polyface;
using Polyline = ValleLia.Entities.General.Polyline;
using Line = ValleLia.Entities.General.Line;
using ChainedItem = ValleLia.Entities.FacilityItems.ChainedItem;
using Color = System.Drawing.Color;
using Cube = ValleLia.Primitives.Cube;
using PolyfaceSolid = ValleLia.Primitives.PolyfaceSolid;
using RegularPolygon = ValleLia.Primitives.RegularPolygon;

namespace ValleLia.Commands.Common
{
	public class DumpObjectView : Command
	{
		/// <summary>
		/// Set in OnStart once any temporary entity has been created. OnStart uses it to decide
		/// whether to flush and blink, and OnEnd uses it to decide whether to clear blinking and
		/// call Undo.
		/// </summary>
		private bool isFlushed;
		/// <summary>
		/// Filled by OnInitialize and read by OnStart. Each value holds the primitives built for
		/// one selected property.
		/// </summary>
		private Dictionary<string, PrimitiveList> primitives;

		public DumpObjectView() : base()
		{
		}

		/// <summary>
		/// Returns false, so the command does not start, in three cases: args has fewer than two
		/// entries, no panel matches the Guid, or no selected value could be turned into a
		/// primitive. A badly formed args[1] makes Guid.Parse throw.
		/// </summary>
		public override bool OnInitialize(string[] cmd , string[] args , SelectEntity selectEntity)
		{
			if(args.Length > 1)
			{
				Guid guid = Guid.Parse(args[1]);
				DumpObjectPanel panel = null;
				// First looks inside the DumpObjectDialog windows owned by the main form. Both
				// break statements stop the search at the first panel that matches.
				foreach(Form form in Application.MainForm.OwnedForms)
				{
					DumpObjectDialog dialog = form as DumpObjectDialog;
					if(dialog != null)
					{
						foreach(UserControl control in dialog.Controls)
						{
							DumpObjectPanel objectPanel = control as DumpObjectPanel;
							if(objectPanel != null)
							{
								if(objectPanel.PanelGuid == guid)
								{
									panel = objectPanel;
								}
							}
							if(panel != null)
							{
								break;
							}
						}
					}
					if(panel != null)
					{
						break;
					}
				}

				// Falls back to the docked "DumpObject" debug panel, but only if no owned dialog
				// matched.
				if(panel == null)
				{
					IMainFormDebugPanel debugPanel = Application.MainForm.get_DebugPanel("DumpObject");
					if(debugPanel != null)
					{
						DumpObjectPanel objectPanel = debugPanel.Panel as DumpObjectPanel;
						if(objectPanel != null)
						{
							if(objectPanel.PanelGuid == guid)
							{
								panel = objectPanel;
							}
						}
					}
				}
				if(panel == null)
				{
					return false;
				}

				Dictionary<string , object> dictionary = panel.SelectedProperties;
				primitives = new Dictionary<string , PrimitiveList>();
				foreach(string key in dictionary.Keys)
				{
					PrimitiveList primitiveList = new PrimitiveList();
					object o = dictionary[key];
					// Any Primitive subclass is accepted as it is. The branches below compare
					// exact runtime types, so a subclass of Point, Circle and so on matches none
					// of them and adds nothing.
					if(typeof(Primitive).IsInstanceOfType(o) == true)
					{
						primitiveList.Add((Primitive) o);
					}
					else if(o.GetType() == typeof(Point))
					{
						Point point = (Point) o;
						Primitives.Point primitivePoint = new Primitives.Point();
						primitivePoint.Location = point;
						primitivePoint.Type = PointMark.Type.X;
						primitiveList.Add(primitivePoint);
					}
					else if(o.GetType() == typeof(PointF))
					{
						PointF point = (PointF) o;
						Primitives.Point primitivePoint = new Primitives.Point();
						primitivePoint.Location = point;
						primitivePoint.Type = PointMark.Type.X;
						primitiveList.Add(primitivePoint);
					}
					else if(o.GetType() == typeof(ValleLia.Math.Mesh.Vertex))
					{
						ValleLia.Math.Mesh.Vertex vertex = (ValleLia.Math.Mesh.Vertex) o;
						Primitives.Point primitivePoint = new Primitives.Point();
						primitivePoint.Location = vertex.Point;
						primitivePoint.Type = PointMark.Type.X;
						primitiveList.Add(primitivePoint);
					}
					else if(o.GetType() == typeof(ValleLia.Math.PolygonMesh.Vertex))
					{
						ValleLia.Math.PolygonMesh.Vertex vertex = (ValleLia.Math.PolygonMesh.Vertex) o;
						Primitives.Point primitivePoint = new Primitives.Point();
						primitivePoint.Location = vertex.Point;
						primitivePoint.Type = PointMark.Type.X;
						primitiveList.Add(primitivePoint);
					}
					else if(o.GetType() == typeof(ValleLia.Math.Mesh.Face))
					{
						// A face becomes one closed polyline through its vertex points, taken in
						// vertex order.
						Math.Mesh.Face face = (Math.Mesh.Face) o;
						Primitives.Polyline polyline = new Primitives.Polyline();
						PointArray points = new PointArray();
						for(int i = 0 ; i < face.Vertexs.Length ; i++)
						{
							Point point = face.Vertexs[i].Point;
							points.Add(point);
						}
						// RemoveOnLinePoint runs with a fixed tolerance before the points become
						// the outline. The PolygonMesh face branch uses the same call and value.
						points.RemoveOnLinePoint(true , 1.523086712301197e-06);
						polyline.Points.Add(points);
						polyline.Closed = true;
						primitiveList.Add(polyline);
					}
					else if(o.GetType() == typeof(ValleLia.Math.PolygonMesh.Face))
					{
						ValleLia.Math.PolygonMesh.Face face = (ValleLia.Math.PolygonMesh.Face) o;
						Primitives.Polyline polyline = new Primitives.Polyline();
						PointArray points = new PointArray();
						for(int i = 0 ; i < face.Vertexs.Length ; i++)
						{
							Point point = face.Vertexs[i].Point;
							points.Add(point);
						}
						points.RemoveOnLinePoint(true , 1.523086712301197e-06);
						polyline.Points.Add(points);
						polyline.Closed = true;
						primitiveList.Add(polyline);
					}
					else if(o.GetType() == typeof(Rectangle))
					{
						Rectangle rectangle = (Rectangle) o;
						Primitives.Rectangle primitiveRectangle = new Primitives.Rectangle();
						primitiveRectangle.Shape = rectangle;
						primitiveList.Add(primitiveRectangle);
					}
					else if(o.GetType() == typeof(Circle))
					{
						Circle circle = (Circle) o;
						Primitives.Circle primitiveCircle = new Primitives.Circle();
						primitiveCircle.Shape = circle;
						primitiveList.Add(primitiveCircle);
					}
					else if(o.GetType() == typeof(Ellipse))
					{
						Ellipse ellipse = (Ellipse) o;
						Primitives.Ellipse primitiveEllipse = new Primitives.Ellipse();
						primitiveEllipse.Shape = ellipse;
						primitiveList.Add(primitiveEllipse);
					}
					else if(o.GetType() == typeof(Arc))
					{
						Arc arc = (Arc) o;
						Primitives.Arc primitiveArc = new Primitives.Arc();
						primitiveArc.Shape = arc;
						primitiveList.Add(primitiveArc);
					}
					else if(o.GetType() == typeof(EllipseArc))
					{
						EllipseArc arc = (EllipseArc) o;
						Primitives.EllipseArc primitiveArc = new Primitives.EllipseArc();
						primitiveArc.Shape = arc;
						primitiveList.Add(primitiveArc);
					}
					else if(o.GetType() == typeof(Box))
					{
						Box box = (Box) o;
						Cube primitiveCube = new Cube();
						// The box's centre, orientation, width and height go to the cube's lower
						// face, and its depth becomes the cube depth.
						primitiveCube.ShapeOfLower.Center = box.Center;
						primitiveCube.ShapeOfLower.Normal = box.Normal;
						primitiveCube.ShapeOfLower.Vector = box.Vector;
						primitiveCube.ShapeOfLower.Width = box.Width;
						primitiveCube.ShapeOfLower.Height = box.Height;
						primitiveCube.Depth = box.Depth;
						primitiveList.Add(primitiveCube);
					}
					else if(o.GetType() == typeof(Math.Polygon))
					{
						Math.Polygon polygon = (Math.Polygon) o;
						RegularPolygon primitivePolygon = new RegularPolygon();
						primitivePolygon.Shape = polygon;
						primitiveList.Add(primitivePolygon);
					}
					else if(o.GetType() == typeof(Polyface))
					{
						Polyface polyface = (Polyface) o;
						// The same plane, built from the polyface's point and normal, serves as
						// both the lower and the upper plane.
						Plane plane = new Plane();
						plane.Point = polyface.Point;
						plane.Normal = polyface.Normal;
						PolyfaceSolid polyfaceSolid = new PolyfaceSolid();
						polyfaceSolid.Polyface.Copy(polyface);
						polyfaceSolid.PlaneOfLower = plane;
						polyfaceSolid.PlaneOfUpper = plane;
						primitiveList.Add(polyfaceSolid);
					}
					else if(o.GetType() == typeof(Plane))
					{
						Plane plane = (Plane) o;
						XYZAxis axis = new XYZAxis();
						axis.ZVector = plane.Normal;
						axis.BasePoint = plane.Point;
						axis.Length = 5.0f;
						primitiveList.Add(axis);
						// Besides the axis, a plane is drawn as a circle of radius 1000 lying in
						// it. The circle is centred on the plane point, and its start vector is
						// the perpendicular that Vertical returns for the normal.
						Primitives.Circle circle = new Primitives.Circle();
						circle.Shape.Center = plane.Point;
						circle.Shape.Normal = plane.Normal;
						Point vector = plane.Normal.Vertical();
						circle.Shape.Vector = vector;
						circle.Shape.Radius = 1000.0;
						primitiveList.Add(circle);
					}
					else if(o.GetType() == typeof(ChainedItem))
					{
						ChainedItem item = (ChainedItem) o;
						XYZAxis axis = new XYZAxis();
						axis.ZVector = item.Normal;
						axis.XVector = item.Vector;
						// The Y axis is the unit cross product of the item's normal (Z) and vector
						// (X).
						Point y = Point.Cross(axis.ZVector , axis.XVector);
						Point vector = y.UnitVector();
						axis.YVector = vector;
						axis.BasePoint = item.Point;
						axis.Length = 5.0f;
						primitiveList.Add(axis);
					}
					// Keys that produced nothing are dropped. The key format is "name|type", for
					// example "Center|ValleLia.Math.Point". OnStart splits it at the first '|' to
					// get the label and the type.
					if(primitiveList.Count > 0)
					{
						primitives.Add(key + "|" + o.GetType().ToString() , primitiveList);
					}
				}
			}
			else
			{
				return false;
			}
			// Reaching this line means args held a Guid and a panel was found, so primitives is
			// never null here.
			return (primitives.Count == 0 ? false : true);
		}

		public override void OnStart()
		{
			// This flag is raised for the whole run of the command and lowered again in OnEnd.
			Application.DebugFlags.set_Flag("__DumpDatabasePanelNotUpdate__" , true);
			ClearTracker();
			ClearRubberItem();

			UInt32CollectionDictionary dictionary = new UInt32CollectionDictionary();
			foreach(string key in primitives.Keys)
			{
				PrimitiveList primitiveList = primitives[key];
				DbEntities entities = new DbEntities();
				Point point = new Point();
				bool isLineArc = false;
				bool isShowPoint = false;
				foreach(Primitive primitive in primitiveList)
				{
					// Axis primitives are only drawn as rubber and create no entity. isLineArc is
					// set so that no second orientation axis is added for this key below.
					if(typeof(XYZAxis).IsInstanceOfType(primitive) == true)
					{
						XYZAxis axis = (XYZAxis) primitive;
						AddRubber(axis);
						point = axis.BasePoint;
						isShowPoint = true;
						isLineArc = true;
					}
					else
					{
						DbEntities primitiveListBase = CreateEntitiesPrimitiveBase(primitive);
						if(primitiveListBase != null)
						{
							foreach(DbEntity primitiveBase in primitiveListBase)
							{
								CommonEntity entity = primitiveBase as CommonEntity;
								if(entity != null)
								{
									// Each created entity is drawn in the current viewport with
									// pen colour 7 and outline painting. Its ID goes into the
									// blink set under key 0.
									entity.SetCommonMode(CurrentLayout , CurrentViewport , ModelMode.CurrentViewport);
									entity.PenColor = 7;
									entity.Paint = PaintFlags.Line;
									entities.Add(entity);
									dictionary.Add(0 , entity.ID);
									// After the loop, point holds the base point of the last
									// entity or axis seen. The label is placed there.
									point = entity.BasePoint;
									isFlushed = true;
									isShowPoint = true;
								}
							}
						}
					}
				}
				if(isShowPoint == true)
				{
					// Only the first CommonEntity of the key gets an orientation marker, because
					// of the break at the end of the loop body.
					if((isLineArc == false) && (entities.Count > 0))
					{
						foreach(DbEntity dbEntity in entities)
						{
							CommonEntity entity = dbEntity as CommonEntity;
							if(entity != null)
							{
								// The part of the key after the first '|' is the runtime type
								// name. Keys whose type ends in "Face" come from the mesh-face
								// branches of OnInitialize.
								if((typeof(Polyline).IsInstanceOfType(entity)) && (key.Substring(key.IndexOf('|') + 1).EndsWith("Face")))
								{
									Polyline polyline = (Polyline) entity;
									if(polyline.Closed == true)
									{
										PointArray points = polyline.Points;
										if(points.Count == 3)
										{
											// For a triangle, the Z axis is the unit cross product
											// of the edges p0→p1 and p0→p2.
											XYZAxis axis = new XYZAxis();
											axis.BasePoint = polyline.BasePoint;
											Point vector = points[2] - points[0];
											Point normal = Point.Cross(points[1] - points[0] , vector);
											Point zVector = normal.UnitVector();
											axis.ZVector = zVector;
											axis.Length = 5.0f;
											AddRubber(axis);
										}
										else if(points.Count == 4)
										{
											// A quad is split along the diagonal p0–p2. v1 is the
											// normal of triangle p0,p1,p2, taken at p1, and v2 is
											// the normal of triangle p0,p2,p3, taken at p3. For
											// the unit square (0,0,0),(1,0,0),(1,1,0),(0,1,0),
											// both cross products come out (0,0,1). They are
											// parallel, so one axis is drawn.
											Point pv = Point.Cross(points[2] - points[1] , points[0] - points[1]);
											Point v1 = pv.UnitVector();
											Point nv = Point.Cross(points[0] - points[3] , points[2] - points[3]);
											Point v2 = nv.UnitVector();
											if(v1.IsParallel(v2) == true)
											{
												XYZAxis axis = new XYZAxis();
												axis.BasePoint = polyline.BasePoint;
												axis.ZVector = v1;
												axis.Length = 5.0f;
												AddRubber(axis);
											}
											else
											{
												// For a non-planar quad, each triangle gets its own
												// axis at its centroid (the average of its three
												// points).
												Point vx = (points[0] + points[1] + points[2]) / 3.0f;
												XYZAxis axis1 = new XYZAxis();
												axis1.BasePoint = vx;
												axis1.ZVector = v1;
												axis1.Length = 5.0f;
												AddRubber(axis1);
												Point vy = (points[0] + points[2] + points[3]) / 3.0f;
												XYZAxis axis2 = new XYZAxis();
												axis2.BasePoint = vy;
												axis2.ZVector = v2;
												axis2.Length = 5.0f;
												AddRubber(axis2);
												// The diagonal p0–p2 is added as an extra line to
												// show the split. It is not put in entities, but its
												// ID does go into the blink set.
												Line endLine = (Line) CreateEntity(typeof(Line));
												endLine.SetCommonMode(CurrentLayout , CurrentViewport , ModelMode.CurrentViewport);
												endLine.PenColor = 7;
												endLine.StartPoint = points[0];
												endLine.EndPoint = points[2];
												dictionary.Add(0 , endLine.ID);
											}
										}
									}
								}
								else
								{
									// Other entities get an axis from their "Normal" and "Vector"
									// parameters, which are parsed from their string form.
									XYZAxis axis = new XYZAxis();
									axis.BasePoint = entity.BasePoint;
									string strings = null;
									if(entity.GetParameter("Normal" , ref strings) == true)
									{
										Point pt = Point.Parse(strings);
										axis.ZVector = pt;
									}
									if(entity.GetParameter("Vector" , ref strings) == true)
									{
										Point vt = Point.Parse(strings);
										axis.XVector = vt;
									}
									// Y is filled only when both Z and X were found.
									if((axis.ZVector.IsEmpty() == false) && (axis.XVector.IsEmpty() == false))
									{
										Point pv = Point.Cross(axis.ZVector, axis.XVector);
										Point v = pv.UnitVector();
										axis.YVector = v;
									}
									// No axis is drawn when no normal was found. An X vector alone
									// is not enough.
									if(axis.ZVector.IsEmpty() == false)
									{
										axis.Length = 5.0f;
										AddRubber(axis);
									}
								}
								break;
							}
						}
					}
					// Every key that produced something visible gets a label showing the property
					// name, the part of the key before the first '|'.
					TextMark textMark = new TextMark();
					textMark.BasePoint = point;
					textMark.Normal = CurrentViewport.Normal;
					textMark.Vector = CurrentViewport.Vector;
					// The unit vector of X+Y points the leader up and to the right at 45 degrees.
					Point leadLine = Point.XVector + Point.YVector;
					Point leadLineVector = leadLine.UnitVector();
					textMark.LeadLineVector = leadLineVector;
					textMark.Length = 40;
					textMark.Text = key.Substring(0 , key.IndexOf('|'));
					Color color = Color.Magenta;
					AddRubber(textMark , color);
				}
			}
			// Flushing and blinking happen only if at least one entity was created, for any key.
			if(isFlushed == true)
			{
				FlushUpdateEntities();
				Document.SetBlinkEntities(dictionary);
				NonEntityTreeBlinkOFF = true;
			}
			Invalidate();
		}

		public override void OnEnd()
		{
			ClearTracker();
			ClearRubberItem();
			// Undo is only issued when OnStart created entities, which follows the same isFlushed
			// rule.
			if(isFlushed == true)
			{
				Document.ClearBlinkEntities();
				Undo();
			}
			Application.DebugFlags.set_Flag("__DumpDatabasePanelNotUpdate__" , false);
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// Both confirming and going back simply end the command. OnEnd then does the cleanup.
		/// </summary>
		public override void OnEnter()
		{
			CommandEnd();
		}

		public override void OnBack()
		{
			CommandEnd();
		}

		/// <summary>
		/// Wraps one axis in its own visible rubber item.
		/// </summary>
		private void AddRubber(XYZAxis axis)
		{
			RubberOfPrimitive rubber = new RubberOfPrimitive();
			rubber.Visible = true;
			rubber.Add(axis);
			AddRubberItem(rubber);
		}

		/// <summary>
		/// Same as above, but the label is drawn in one fixed colour.
		/// </summary>
		private void AddRubber(TextMark textMark , Color color)
		{
			RubberOfPrimitive rubber = new RubberOfPrimitive();
			rubber.Visible = true;
			rubber.SetFixColor(color);
			rubber.Add(textMark);
			AddRubberItem(rubber);
		}
	}
}
