/*
 * Implements an interactive command that tilts or flattens one selected floor, ceiling or roof.
 * OnInitialize picks the mode from the command string. In delete mode, OnStart flattens the entity
 * with DeleteTilt, flushes and ends at once. Otherwise a TiltPanel and a SelectPoint collect two
 * points. While the second point moves, OnMovePoint draws a rubber line with a grade label and
 * applies SetTilt as an unflushed preview, which CancelUpdateEntities discards before the next
 * one. On the second pick, OnSelectChangedPoint recomputes and flushes the tilt and ends the
 * command, or shows an error and drops that point.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	///  Sets the slant of a floor, ceiling or roof.
	/// </summary>
	public class Tilt : Command
	{
		#region Member

		/// <summary>
		///  Target entity.
		/// </summary>
		private SelectEntity selectEntity = null;

		/// <summary>
		///  Point setting.
		/// </summary>
		private SelectPoint selectPoint = null;

		/// <summary>
		///  Display specifies the value of a cant.
		/// </summary>
		private string textTiltValue = null;

		/// <summary>
		///  Deletion is specified.
		/// </summary>
		private bool deleteMode = false;

		/// <summary>
		///  The slant rises from the first point to the second point.
		/// </summary>
		private bool flagUpDown = false;

		/// <summary>
		///  Context panel.
		/// </summary>
		private TiltPanel panel = null;

		#endregion

		#region event

		/// <summary>
		///  Change in setting method of slant.
		/// </summary>
		/// <param name="sender"> Sender. </param>
		/// <param name="e"> Event argument. </param>
		protected void RadioChangedEvent(object sender , EventArgs e)
		{
			// A new setting method invalidates the preview and any picked points, so the rubber
			// and pending entity changes are discarded and picking restarts with a fresh prompt.
			this.ClearRubberItem();
			this.CancelUpdateEntities();
			this.SetOperationMessage();
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			GC.KeepAlive(this);
		}

		#endregion

		#region Other

		/// <summary>
		///  Set slant on selecting point.
		/// </summary>
		/// <param name="tempPoint"> Temporary point. </param>
		/// <param name="flushEntity"> Flush flag. </param>
		/// <returns> It succeeded and it is true. </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool SetTilt(SelectedPoint tempPoint , [MarshalAs(UnmanagedType.U1)]bool flushEntity)
		{
			// The entity is tried as floor, ceiling and roof in that order, and the first match
			// supplies the plane and vectors; if none matches they stay default-constructed.
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;
			Plane plane = new Plane();
			Point basePoint = new Point();
			Point normal = new Point();
			Point vector = new Point();
			Point YVector = new Point();
			if( floor != null ) {
				// The working plane passes through the base point with the current upper-face
				// normal, so projections onto it give heights on the face as it is tilted now.
				plane.Point = floor.BasePoint;
				plane.Normal = floor.NormalOfUpper;
				basePoint = floor.BasePoint;
				normal = floor.Normal;
				vector = floor.Vector;
				YVector = floor.YVector;
			}
			else if( ceiling != null ) {
				plane.Point = ceiling.BasePoint;
				plane.Normal = ceiling.NormalOfUpper;
				basePoint = ceiling.BasePoint;
				normal = ceiling.Normal;
				vector = ceiling.Vector;
				YVector = ceiling.YVector;
			}
			else if( roof != null ) {
				plane.Point = roof.BasePoint;
				plane.Normal = roof.NormalOfUpper;
				basePoint = roof.BasePoint;
				normal = roof.Normal;
				vector = roof.Vector;
				YVector = roof.YVector;
			}

			// During a preview tempPoint is the cursor position; on the final pick it is null and
			// the second stored point is used instead.
			Point Point1 = this.selectPoint[0].Point;
			Point Point2;
			if( tempPoint != null ) {
				Point2 = tempPoint.Point;
			}
			else {
				Point2 = this.selectPoint[1].Point;
			}

			// Each mode only rewrites the Z of the two points; their XY positions stay as picked.
			switch( this.panel.RadioType ) {
				// Heights of both points are specified.
				case 0:
				{
					// Heights are taken relative to the level of the floor chosen in the panel,
					// e.g. floor level 3000 with start 100 and end 400 gives Z 3100 and 3400.
					double groundLevel = 0;
					this.FloorHeightSetting.GetFloorLevel(this.panel.SelectedFloorName , ref groundLevel);

					Point1.Z = this.panel.StartHeight + groundLevel;
					Point2.Z = this.panel.EndHeight + groundLevel;
					break;
				}

				// Second point is raised by the specified height.
				case 1:
				{
					// The first point is dropped onto the current face along the entity normal so
					// its height is kept, and the second is placed UnitHeight above that level.
					Point projectedPoint1 = plane.Project(Point1 , normal);
					double planeLevel = projectedPoint1.Z;
					Point1.Z = planeLevel;

					Point2.Z = planeLevel + this.panel.UnitHeight;
					break;
				}

				// Second point follows the specified grade.
				case 2:
				{
					// The rise is the XY distance times the grade, e.g. points 4000 apart with
					// grade 0.05 put the second point 200 above the first when GradeMode is set
					// and 200 below otherwise.
					Point projectedPoint1 = plane.Project(Point1 , normal);
					double planeLevel = projectedPoint1.Z;
					Point1.Z = planeLevel;
					Point2.Z = planeLevel;
					if( this.panel.GradeMode ) {
						Point2.Z = (Point1.DistanceXY(Point2) * this.panel.Grade) + planeLevel;
					}
					else {
						Point2.Z = planeLevel - (Point1.DistanceXY(Point2) * this.panel.Grade);
					}
					break;
				}
			}

			// Calculation of grade.
			{

				// The label is 1 over the horizontal run per unit of rise: Z 0 and 500 over a run
				// of 5000 give slant 10 and the text (1/10.0), while equal heights give (0).
				double height2 = Point2.Z;
				if( ValleLia.Math.Calc.IsNearValue(Point1.Z , height2) ) {
					this.textTiltValue = "(0)";
				}
				else {
					double height1 = System.Math.Abs(Point1.Z - height2);
					double horizontal = Point1.DistanceXY(Point2);
					double slant = horizontal / height1;

					this.textTiltValue = "(" + 1.0.ToString("0") + "/" + slant.ToString("0.0") + ")";
				}
				// flagUpDown is true when the second point is at or above the first, telling the
				// rubber text which way the slope rises.
				if( Point1.Z > height2 ) {
					this.flagUpDown = false;
				}
				else {
					this.flagUpDown = true;
				}
			}

			// In case of level, it is not possible to set.
			if( Point1.IsNearXY(Point2) ) {
				GC.KeepAlive(this);
				return false;
			}

			// Compute of a normal.
			Line line = new Line(Point1 , Point2);
			// Crossing Z with the slope vector gives a horizontal axis across the slope; crossing
			// the slope vector with that axis gives a unit normal perpendicular to both, whose Z
			// part is positive whenever the slope is not vertical.
			Point newNormal = line.Vector;
			Point y = Point.Cross(Point.ZVector, newNormal);
			Point UnitVectorY = y.UnitVector();
			Point newYVector = Point.Cross(newNormal , UnitVectorY).UnitVector();

			// Elevation of the first point on the new plane.
			Point basePointInPlane = Plane.Project(Point1 , newYVector , basePoint , normal);
			double workElevation = basePointInPlane.Z - basePoint.Z;

			Point upMove;
			// Each branch rejects a new normal more than 80 degrees from the entity's own Normal,
			// returning false before anything changes; otherwise it replaces NormalOfUpper and
			// moves BasePoint along Z by workElevation.
			if( floor != null ) {
				Point floorNormal = floor.Normal;
				if( floorNormal.Angle(newYVector) > 80.0 ) {
					GC.KeepAlive(this);
					return false;
				}
				floor.NormalOfUpper = newYVector;
				upMove = Point.ZVector * workElevation;
				Point pos = floor.BasePoint + upMove;
				floor.BasePoint = pos;
			}
			else if( ceiling != null ) {
				Point ceilingNormal = ceiling.Normal;
				if( ceilingNormal.Angle(newYVector) > 80.0 ) {
					GC.KeepAlive(this);
					return false;
				}
				ceiling.NormalOfUpper = newYVector;
				upMove = Point.ZVector * workElevation;
				Point pos = ceiling.BasePoint + upMove;
				ceiling.BasePoint = pos;
			}
			else if( roof != null ) {
				Point roofNormal = roof.Normal;
				if( roofNormal.Angle(newYVector) > 80.0 ) {
					GC.KeepAlive(this);
					return false;
				}
				roof.NormalOfUpper = newYVector;
				upMove = Point.ZVector * workElevation;
				Point pos = roof.BasePoint + upMove;
				roof.BasePoint = pos;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		///  Eliminate slant.
		/// </summary>
		protected void DeleteTilt()
		{
			// Flattening keeps each entity's own Normal and moves the base plane to an extreme
			// pass point: upper pass points on the normal side for a floor, lower pass points on
			// the opposite side for a ceiling or roof.
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;

			if( floor != null ) {
				string pathPoints = null;

				Plane plane = new Plane();
				plane.Point = floor.BasePoint;
				plane.Normal = floor.Normal;

				// Starting below any real distance lets the first qualifying point win; if none
				// qualifies, farPoint stays at the current base point.
				double farLength = double.MinValue;
				Point farPoint = floor.BasePoint;

				int index = 0;
				// Pass points are read by index from 0 until GetParameter fails, so only a
				// contiguous run is scanned, and a missing first entry skips the scan entirely.
				if( floor.GetParameter(PrmName.get_PassPointsOfUpper(index) , ref pathPoints) ) {
					do {
						Point point = Point.Parse(pathPoints);
						Point projected = plane.Project(point);
						Line line = new Line(projected , point);
						Point normal = line.Vector;

						// The vector from a point's projection back to the point shows its side of
						// the plane; under 90 degrees to the normal means the normal side.
						if( normal.Angle(plane.Normal) < 90.0 ) {
							double length = point.Distance(projected);
							if( length > farLength ) {
								farLength = length;
								farPoint = point;
							}
						}
						++index;
					} while( floor.GetParameter(PrmName.get_PassPointsOfUpper(index) , ref pathPoints) );
				}
				// The far point, passed through Plane.Project with the entity normal and base
				// point, becomes the new base point, and resetting NormalOfUpper to Normal removes
				// the slant.
				Point newBasePoint = Plane.Project(farPoint , floor.Normal , floor.BasePoint);
				floor.BasePoint = newBasePoint;
				floor.NormalOfUpper = floor.Normal;
			}
			else if( ceiling != null ) {
				string pathPoints = null;

				Plane plane = new Plane();
				plane.Point = ceiling.BasePoint;
				plane.Normal = ceiling.Normal;

				double farLength = double.MinValue;
				Point farPoint = ceiling.BasePoint;

				int index = 0;
				if( ceiling.GetParameter(PrmName.get_PassPointsOfLower(index) , ref pathPoints) ) {
					do {
						Point point = Point.Parse(pathPoints);
						Point projected = plane.Project(point);
						Line line = new Line(projected , point);
						Point normal = line.Vector;

						// A ceiling keeps the farthest point on the side opposite its normal, at
						// 90 degrees or more.
						if( normal.Angle(plane.Normal) >= 90.0 ) {
							double length = point.Distance(projected);
							if( length > farLength ) {
								farLength = length;
								farPoint = point;
							}
						}

						++index;
					} while( ceiling.GetParameter(PrmName.get_PassPointsOfLower(index) , ref pathPoints) );
				}
				Point newBasePoint = Plane.Project(farPoint , ceiling.Normal , ceiling.BasePoint);
				ceiling.BasePoint = newBasePoint;
				ceiling.NormalOfUpper = ceiling.Normal;
			}
			else if( roof != null ) {
				string pathPoints = null;

				Plane plane = new Plane();
				plane.Point = roof.BasePoint;
				plane.Normal = roof.Normal;

				double farLength = double.MinValue;
				Point farPoint = roof.BasePoint;

				int index = 0;
				if( roof.GetParameter(PrmName.get_PassPointsOfLower(index) , ref pathPoints) ) {
					do {
						Point point = Point.Parse(pathPoints);
						Point projected = plane.Project(point);
						Line line = new Line(projected , point);
						Point normal = line.Vector;

						// A roof uses the same lower pass points and opposite-side rule as a
						// ceiling.
						if( normal.Angle(plane.Normal) >= 90.0 ) {
							double length = point.Distance(projected);
							if( length > farLength ) {
								farLength = length;
								farPoint = point;
							}
						}

						++index;
					} while( roof.GetParameter(PrmName.get_PassPointsOfLower(index) , ref pathPoints) );
				}
				Point newBasePoint = Plane.Project(farPoint , roof.Normal , roof.BasePoint);
				roof.BasePoint = newBasePoint;
				roof.NormalOfUpper = roof.Normal;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///  Sets the operation message.
		/// </summary>
		protected void SetOperationMessage()
		{
			AFloor floor = this.selectEntity[0].Entity as AFloor;
			ACeiling ceiling = this.selectEntity[0].Entity as ACeiling;
			ARoof roof = this.selectEntity[0].Entity as ARoof;

			// objectName stays null for any other entity type, and string.Format then inserts an
			// empty string.
			string objectName = null;
			if( floor != null ) {
				objectName = "Floor";
			}
			else if( ceiling != null ) {
				objectName = "Ceiling";
			}
			else if( roof != null ) {
				objectName = "Roof";
			}

			if( this.deleteMode ) {
				this.OperationMessage = string.Format("Cancel a slant of {0} by a decision" , objectName);
			}
			else {
				switch( this.panel.RadioType ) {
					case 0:
					{
						// With one point picked, every mode asks for the second point; with none
						// picked, it describes the mode and asks for the first point.
						if( this.selectPoint.Count == 1 ) {
							this.OperationMessage = "Specify base position of second point";
						}
						else {
							this.OperationMessage = string.Format("Set slant of {0} to make first point and second point height that is specified.  Specify first point position" , objectName);
						}
						break;
					}
					case 1:
					{
						if( this.selectPoint.Count == 1 ) {
							this.OperationMessage = "Specify base position of second point";
						}
						else {
							this.OperationMessage = string.Format("Set a slant of {0} to make second point.  Height that is specified without changing height of 1st point specify first point position" , objectName);
						}
						break;
					}
					case 2:
					{
						if( this.selectPoint.Count == 1 ) {
							this.OperationMessage = "Specify base position of second point";
						}
						else {
							this.OperationMessage = string.Format("Set a slant of {0} with the slant level that I specified in the direction from the first point to the second point without changing one point of eyelevel.  Specify the first point position" , objectName);
						}
						break;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///  Draw rubber.
		/// </summary>
		/// <param name="sp"> Selecting point. </param>
		/// <param name="p1"> Point 1. </param>
		/// <param name="p2"> Point 2. </param>
		protected void SetRubberTilt(SelectedPoint sp , Point p1 , Point p2)
		{
			// rubber1 holds a star marker and a dashed line between the points, and rubber2 shows
			// the grade label using textTiltValue and flagUpDown as they stand when this is
			// called.
			Color color = ValleLia.Application.SystemColors.Rubber;
			RubberOfPrimitive rubber1 = new RubberOfPrimitive();
			rubber1.SetFixColor(color);
			rubber1.LayoutID = sp.Layout.LayoutID;
			rubber1.Visible = true;

			Primitives.Point point = new Primitives.Point();
			point.PenColor = 7;
			point.PenPattern = 1;
			point.PenWidth = 1;
			point.Type = PointMark.Type.Star;

			// When the pick was made in a viewport, model points are converted to paper
			// coordinates; otherwise the marker uses the picked point of sp and the line uses p1
			// and p2 directly.
			Viewport vp = sp.Viewport;
			if( vp != null ) {
				Point paper = vp.PointToPaper(p1);
				point.Location = paper;
			}
			else {
				point.Location = sp.Point;
			}
			rubber1.Add(point);

			Primitives.Line line = new Primitives.Line();
			line.PenColor = 7;
			line.PenPattern = 2;
			line.PenWidth = 1;

			Viewport vp2 = sp.Viewport;
			if( vp2 != null ) {
				Point paper = vp2.PointToPaper(p1);
				line.Shape.S = paper;
				Point paper2 = sp.Viewport.PointToPaper(p2);
				line.Shape.E = paper2;
			}
			else {
				line.Shape.S = p1;
				line.Shape.E = p2;
			}
			rubber1.Add(line);

			RubberOfTiltText rubber2 = new RubberOfTiltText(p1 , p2 , this.textTiltValue , this.flagUpDown);
			rubber2.Viewport = sp.Viewport;

			// Earlier rubber items are cleared first so each mouse move shows a single preview.
			this.ClearRubberItem();
			this.AddRubberItem(rubber1);
			this.AddRubberItem(rubber2);
		}

		/// <summary>
		///  When you display contextual form.
		/// </summary>
		/// <param name="contextForm"> Contextual form. </param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// Delete mode has no panel; otherwise a fresh TiltPanel is built, with the roof flag
			// set only for the exact type ARoof, and is initialised from the current panel.
			if( !this.deleteMode ) {
				TiltPanel panel = new TiltPanel(this.FloorHeightSetting , this.Settings , this.selectEntity[0].Entity.GetType() == typeof(ARoof));
				panel.InitContextPanel(this.panel);
				contextForm.Panel = panel;
			}
			GC.KeepAlive(this);
		}

		#endregion

		#region Static member

		/// <summary>
		///  It informs of a status.
		/// </summary>
		/// <param name="selectEntity"> Selection entity. </param>
		/// <param name="status"> Command status. </param>
		public static void OnCommandStatus(SelectEntity selectEntity , CommandStatus status)
		{
			// The command is enabled only for one selected entity whose exact runtime type is
			// AFloor, ACeiling or ARoof; types are compared with ==, so subclasses do not match.
			if( selectEntity.Count == 1 ) {
				Type type = selectEntity[0].Entity.GetType();

				if( type != typeof(AFloor) && type != typeof(ACeiling) && type != typeof(ARoof) ) {
					status.Enabled = false;
				}
				else {
					status.Enabled = true;
				}
			}
			else {
				status.Enabled = false;
			}
		}

		#endregion

		#region Overridable

		/// <summary>
		///  It initializes it.
		/// </summary>
		/// <param name="cmd"> Command string. </param>
		/// <param name="args"> Argument string. </param>
		/// <param name="selectEntity"> Selected entity. </param>
		/// <returns> It succeeded and it is true. </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd , string[] args , SelectEntity selectEntity)
		{
			// Start only with a single selected entity.
			if( selectEntity.Count != 1 ) {
				GC.KeepAlive(this);
				return false;
			}

			this.selectEntity = selectEntity;

			// A fourth command word of Delete selects delete mode, which needs no panel or point
			// picking; those are created only in tilt mode.
			if( cmd.Length >= 4 && cmd[3] == "Delete" ) {
				this.deleteMode = true;
			}
			else {
				this.deleteMode = false;

				TiltPanel panel = new TiltPanel(this.FloorHeightSetting , this.Settings , this.selectEntity[0].Entity.GetType() == typeof(ARoof));

				this.panel = panel;
				this.AddPanel(panel , 10);

				this.selectPoint = new SelectPoint();
				// The handler is attached only after the panel and selectPoint exist, since
				// RadioChangedEvent uses both.
				this.panel.RadioChanged += RadioChangedEvent;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		///  It starts.
		/// </summary>
		public override void OnStart()
		{
			// In delete mode the whole change happens at once and the command ends; in tilt mode
			// point picking begins with an angle pitch of 15.
			if( this.deleteMode ) {
				this.SelectItem = null;
				this.DeleteTilt();
				this.FlushUpdateEntities();
				this.CommandEnd();
			}
			else {
				this.SelectItem = this.selectPoint;
				this.selectPoint.Panel.AnglePitch = "15";
				this.selectPoint.Panel.LengthPitchModel = 0;
				this.SetOperationMessage();
			}
		}

		/// <summary>
		///  Enter.
		/// </summary>
		public override void OnEnter()
		{
			// Only delete mode flushes here; in tilt mode changes are flushed on the second pick,
			// so Enter just ends the command.
			if( this.deleteMode ) {
				this.FlushUpdateEntities();
			}
			this.CommandEnd();
		}

		/// <summary>
		///  It informs of a status of Enter.
		/// </summary>
		/// <param name="status"> Command status. </param>
		public override void OnEnterStatus(CommandStatus status)
		{
			if( this.deleteMode ) {
				status.Enabled = true;
			}
			else {
				// Enter is disabled only while exactly one point is picked, halfway through
				// defining a slope.
				status.Enabled = (this.selectPoint.Count == 1) ? false : true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///  Back.
		/// </summary>
		public override void OnBack()
		{
			if( this.deleteMode ) {
				this.CommandEnd();
			}
			else {
				// With no points picked, Back ends the command if nothing has been flushed and
				// otherwise undoes the last flushed change; with a point picked it does nothing
				// here.
				if( this.selectPoint.Count == 0 ) {
					if( this.FlushCount == 0 ) {
						this.CommandEnd();
					}
					else {
						this.Undo();
					}
				}
			}
		}

		/// <summary>
		///  It informs of a status of Back.
		/// </summary>
		/// <param name="status"> Command status. </param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		///  Point is moved.
		/// </summary>
		/// <param name="tempItem"> Temporary item. </param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Moves whose point normal fails IsNearXY are ignored, the same test
			// OnSelectChangedPoint applies to picked points.
			if( !tempItem.Normal.IsNearXY() ) {
				GC.KeepAlive(this);
				return;
			}

			// After the first pick the rubber is redrawn, the previous unflushed preview is
			// cancelled and SetTilt applies the new one without flushing.
			if( this.selectPoint.Count == 1 ) {
				this.SetRubberTilt(this.selectPoint[0] , this.selectPoint[0].Point , tempItem.Point);
				this.CancelUpdateEntities();
				this.SetTilt(tempItem , false);
			}
		}

		public override void OnSelectChangedPoint()
		{
			// With every point removed, the preview is reset and picking restarts.
			if( this.selectPoint.Count == 0 ) {
				this.CancelUpdateEntities();
				this.selectPoint.SetBasePoint();
				this.ClearRubberItem();
				this.SetOperationMessage();
				return;
			}

			if( this.selectPoint.Count == 1 ) {
				// A first point that passes the normal test becomes the base point for the second
				// pick; one that fails is dropped again.
				if( this.selectPoint[0].Normal.IsNearXY() ) {
					this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
				}
				else {
					this.selectPoint.Back();
				}
				this.SetOperationMessage();
			}
			else if( this.selectPoint.Count == 2 ) {
				if( this.selectPoint[0].Normal.IsNearXY() ) {
					// Any preview from mouse moves is cancelled before the tilt is recomputed from
					// the two stored points and flushed.
					this.CancelUpdateEntities();
					if( this.SetTilt(null , true) ) {
						this.FlushUpdateEntities();
						this.selectPoint.Clear();
						this.selectPoint.SetBasePoint();
						this.ClearRubberItem();
						this.CommandEnd();
					}
					else {
						// On any failed SetTilt the second point is dropped so another can be
						// picked.
						ValleLia.Application.Message.Error("Cannot set a slant more than 80 degrees");
						this.selectPoint.Back();
					}
				}
				else {
					this.selectPoint.Back();
					this.SetOperationMessage();
				}
			}
		}

		/// <summary>
		///  It leaves a point.
		/// </summary>
		public override void OnLeavePoint()
		{
			// Any unflushed preview left by OnMovePoint is discarded when the point leaves.
			this.CancelUpdateEntities();
		}

		#endregion
	}
}
