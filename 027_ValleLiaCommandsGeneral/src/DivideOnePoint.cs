/*
 * Splits selected drawing entities at one location: lines, arrowed lines, construction lines,
 * interim lines, circles, arcs, ellipses, elliptical arcs, rectangles, regular polygons, polylines
 * and splines. The user first collects entities in selectEntity and presses Enter. Then, depending
 * on the panel flag, the user either picks a point or picks a reference line. For a point, each
 * entity is split at its spot nearest the pick, measured in the view plane. For a line, each
 * entity is split where it crosses that line. The event handlers switch the active selector and
 * the two rubber previews, DisplayOrDivide and DisplayOrDivideOfEntityLine dispatch on exact
 * runtime type to the DealWith* methods, and those either move the preview cross or call a Divide*
 * method that creates and edits database entities.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Color = System.Drawing.Color;
using Point = ValleLia.Math.Point;
using Matrix = ValleLia.Math.Matrix;
using Line = ValleLia.Entities.General.Line;
using LineArrowed = ValleLia.Entities.General.LineArrowed;
using Xline = ValleLia.Entities.General.Xline;
using InterimLine = ValleLia.Entities.General.InterimLine;
using Circle = ValleLia.Entities.General.Circle;
using Arc = ValleLia.Entities.General.Arc;
using Ellipse = ValleLia.Entities.General.Ellipse;
using EllipseArc = ValleLia.Entities.General.EllipseArc;
using Rectangle = ValleLia.Entities.General.Rectangle;
using RegularPolygon = ValleLia.Entities.General.RegularPolygon;
using Polyline = ValleLia.Entities.General.Polyline;
using Spline = ValleLia.Entities.General.Spline;
namespace ValleLia.Commands.General {
	/// <summary>
	/// Command state moves through three selectors. selectEntity collects what to split, then
	/// either selectPoint or selectLine collects the split location. OnEnter, OnBack and the panel
	/// handlers are the only places that change which selector is active.
	/// </summary>
	public class DivideOnePoint : Command {
		//
		private SelectEntity selectEntity;
		/// <summary>
		/// Selector for the divide-by-point stage; OnSelectChangedPoint uses only its last entry.
		/// </summary>
		private SelectPoint selectPoint;
		/// <summary>
		/// Preview group holding the single cross marker. SetRubberPoint positions it and makes it
		/// visible, and the mouse handlers hide it before recomputing.
		/// </summary>
		private RubberOfPrimitive rubberItem;
		/// <summary>
		/// Cross marker whose Location is written by SetRubberPoint, in paper coordinates when a
		/// viewport is involved.
		/// </summary>
		private ValleLia.Primitives.Point rubberPoint;
		//
		private DivideOnePointPanel divideOnePointPanel;
		/// <summary>
		/// Selector for the reference-line stage; OnSelectChangedLine uses only its last entry.
		/// </summary>
		private SelectLine selectLine;
		/// <summary>
		/// Second preview group holding rubberLine; DividePointCheckedChanged shows it in line mode
		/// and hides it in point mode.
		/// </summary>
		private RubberOfPrimitive rubberItemLine;
		private ValleLia.Primitives.Line rubberLine;
		//--------------------
		// constructor
		//--------------------
		public DivideOnePoint() : base() {
		}
		//
		#region "events of command"
		//--------------------
		// when command status event method
		//--------------------
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status) {
			// The command starts disabled and becomes enabled as soon as one preselected entity
			// passes CheckEntity. If nothing is preselected it is enabled too, because entities
			// can then be picked inside the command.
			status.Enabled = false;
			if (selectEntity.Count > 0) {
				int i = 0;
				while (i < selectEntity.Count) {
					if (DivideOnePoint.CheckEntity(selectEntity[i].Entity)) {
						status.Enabled = true;
						break;
					}
					++i;
				}
			} else {
				// An empty preselection still allows the command, since OnStart makes selectEntity
				// the active selector.
				status.Enabled = true;
			}
		}
		//--------------------
		// on initialize command event method
		//--------------------
		public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity) {
			// ObjectStart remembers whether entities were preselected. Later it decides whether
			// the command ends after one division (OnSelectChangedPoint, OnSelectChangedLine),
			// whether Back ends the command, and whether OnEnd clears the selection.
			if (selectEntity.Count > 0) {
				this.ObjectStart = true;
			} else {
				this.ObjectStart = false;
			}
			// 
			this.selectEntity = selectEntity;
			// initialize SelectItem
			this.selectLine = new SelectLine();
			// initialize SelectPoint
			this.selectPoint = new SelectPoint();
			// initialize DivideOnePointPanel
			this.divideOnePointPanel = new DivideOnePointPanel();
			// Toggling the panel while the point or line stage is active switches stages
			// immediately through DividePointCheckedChanged.
			this.divideOnePointPanel.CheckedChanged += new EventHandler(this.DividePointCheckedChanged);
			// add normal panel
			this.AddPanel(this.divideOnePointPanel, 20);
			// initialize RubberOfPrimitive
			this.rubberItem = new RubberOfPrimitive();
			// set rubber color
			Color rubberColor = Application.SystemColors.Rubber;
			this.rubberItem.SetFixColor(rubberColor);
			// initialize Point
			this.rubberPoint = new ValleLia.Primitives.Point();
			this.rubberPoint.PenColor = 7;
			this.rubberPoint.PenPattern = 1;
			this.rubberPoint.PenWidth = 1;
			this.rubberPoint.Type = PointMark.Type.Cross;
			this.rubberItem.Add(this.rubberPoint);
			// initialize RubberOfPrimitive
			this.rubberItemLine = new RubberOfPrimitive();
			// set rubber color
			Color rubberColorLine = Application.SystemColors.Rubber;
			this.rubberItemLine.SetFixColor(rubberColorLine);
			// initialize Line
			ValleLia.Primitives.Line rubberLine = new ValleLia.Primitives.Line();
			// The local and the field refer to the same primitive, so the field keeps a handle on
			// the line that was added to rubberItemLine.
			this.rubberLine = rubberLine;
			rubberLine.PenColor = 7;
			rubberLine.PenPattern = 1;
			rubberLine.PenWidth = 1;
			this.rubberItemLine.Add(rubberLine);
			// 
			GC.KeepAlive(this);
			return true;
		}
		//--------------------
		// on start command event method
		//--------------------
		public override void OnStart() {
			// Both preview groups are registered once here; afterwards only their Visible flags
			// decide which one is drawn.
			this.AddRubberItem(this.rubberItem);
			this.AddRubberItem(this.rubberItemLine);
			this.OperationMessage = "分割する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";
			// The entity stage comes first, and any preselected entities are already in
			// selectEntity.
			this.SelectItem = this.selectEntity;
		}
		//--------------------
		// on end command event method
		//--------------------
		public override void OnEnd() {
			// Entities picked inside the command are cleared on exit, while a preselection made
			// before the command is left as it was.
			if (!this.ObjectStart) {
				this.selectEntity.Clear();
			}
			// Both previews are hidden so no cross or line remains drawn after the command ends.
			this.rubberItem.Visible = false;
			this.rubberItemLine.Visible = false;
		}
		//--------------------
		// on mode changed event method
		//--------------------
		public override void OnModeChanged() {
			// Any change of drawing mode discards the current entity selection.
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}
		//--------------------
		// on enter command event method
		//--------------------
		public override void OnEnter() {
			// selecting entity
			if (this.SelectItem == (SelectItem)this.selectEntity) {
				// Enter with at least one entity moves to the second stage. The point selector is
				// set to the current model or paper mode so that later picks are read in that
				// space.
				if (this.selectEntity.Count > 0) {
					if (this.DrawingMode == DrawingMode.Model) {
						this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Model;
					} else {
						this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Paper;
					}
					// The panel flag chooses the second stage: a point pick when it is set, a
					// reference line otherwise.
					if (this.divideOnePointPanel.IsDividePoint) {
						this.OperationMessage = "分割する位置を指定します";
						this.SelectItem = this.selectPoint;
					} else {
						this.OperationMessage = "基準とする直線を選択します。";
						this.SelectItem = this.selectLine;
					}
				} else {
					// Enter with nothing selected ends the command when entities were not
					// preselected, or when at least one division has already been flushed. A
					// preselected command with no flushed change stays open.
					if ((!this.ObjectStart)||(this.FlushCount > 0)) {
						this.CommandEnd();
					}
				}
			}
		}
		//--------------------
		// on enter status command event method
		//--------------------
		public override void OnEnterStatus(CommandStatus status) {
			// Enter is offered only while entities are being selected; in the point or line stage
			// the pick itself triggers the division.
			if (this.SelectItem == (SelectItem)this.selectEntity) {
				status.Enabled = true;
			} else {
				status.Enabled = false;
			}
			GC.KeepAlive(this);
		}
		//--------------------
		// on back command event method
		//--------------------
		public override void OnBack() {
			// selecting entity
			if ((this.SelectItem == (SelectItem)this.selectLine)&&(this.FlushCount > 0)) {
				this.Undo();
			} else if (this.SelectItem == (SelectItem)this.selectPoint) {
				// Back in the point stage ends a preselected command with ReSelectOnEnd set.
				// Otherwise it returns to entity selection, hides the cross and restores the
				// message used by OnStart.
				if (this.ObjectStart) {
					this.ReSelectOnEnd = true;
					this.CommandEnd();
				} else {
					this.SelectItem = this.selectEntity;
					this.rubberItem.Visible = false;
					this.OperationMessage = "分割する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";
				}
			} else {
				// In the entity stage, and in the line stage with nothing flushed, Back first
				// undoes flushed divisions one at a time and ends the command once none remain.
				if (this.FlushCount > 0) {
					this.Undo();
				} else {
					this.CommandEnd();
				}
			}
		}
		//--------------------
		// on back status command event method
		//--------------------
		public override void OnBackStatus(CommandStatus status) {
			// Back is always offered, because every branch of OnBack does something.
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		//--------------------
		// on shown context form command event method
		//--------------------
		public override void OnShownContextForm(ContextForm contextForm) {
			// The context panel starts with the main panel's current mode. Its change handler
			// copies the new mode back to divideOnePointPanel, so both panels show the same
			// choice.
			DivideOnePointContextPanel divideOnePointContextPanel = new DivideOnePointContextPanel(this.divideOnePointPanel.IsDividePoint);
			divideOnePointContextPanel.CheckedChanged += new EventHandler(this.DividePointCheckedChangedByContext);
			contextForm.Panel = divideOnePointContextPanel;
			GC.KeepAlive(this);
		}
		//--------------------
		// on selecting entity event method
		//--------------------
		public override Boolean OnSelectingEntity(DbEntity entity) {
			// Restricts picking to the types and styles that CheckEntity accepts.
			Boolean ret = DivideOnePoint.CheckEntity(entity);
			GC.KeepAlive(this);
			return ret;
		}
		//--------------------
		// on move point command event method
		//--------------------
		public override void OnMovePoint(SelectedPoint tempItem) {
			// Hover preview: DisplayOrDivide with doDivide false only calls SetRubberPoint. With
			// several selected entities each successful one moves the same single cross, so the
			// last one in selection order decides where it appears.
			this.rubberItem.Visible = false;
			this.DisplayOrDivide(tempItem, false);
		}
		//--------------------
		// on leave point command event method
		//--------------------
		public override void OnLeavePoint() {
			// Leaving the drawing area hides the cross until the next move recomputes it.
			this.rubberItem.Visible = false;
		}
		//--------------------
		// on select changed point command event method
		//--------------------
		public override void OnSelectChangedPoint() {
			// Only the most recent pick counts. Earlier entries are ignored and cleared after a
			// successful division.
			if (this.selectPoint.Count >= 1) {
				this.rubberItem.Visible = false;
				SelectedPoint selectedPoint = this.selectPoint[this.selectPoint.Count - 1];
				// DisplayOrDivide returns true only when something was actually divided. Then the
				// pick list is cleared, the edits are flushed as one undoable step, and the
				// command goes back to an empty entity stage with the message used by OnStart.
				if (this.DisplayOrDivide(selectedPoint, true)) {
					this.selectPoint.Clear();
					this.SelectItem = null;
					this.FlushUpdateEntities();
					this.OperationMessage = "分割する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";
					this.selectEntity.Clear();
					this.SelectItem = this.selectEntity;
				}
				// A preselected command finishes after one pick, whether or not any entity was
				// divided.
				if (this.ObjectStart) {
					this.CommandEnd();
				}
			}
		}
		//--------------------
		// on select changed line command event method
		//--------------------
		public override void OnSelectChangedLine() {
			// Only the most recently picked reference line is used.
			if (this.selectLine.Count > 0) {
				this.rubberItemLine.Visible = false;
				SelectedLine selectedLine = this.selectLine[this.selectLine.Count - 1];
				// The flush happens only when the divide call reports success. The prompt, the
				// cleared entity selection and the return to the entity stage follow in either
				// case.
				if (this.DisplayOrDivideOfEntityLine(selectedLine, true)) {
					this.selectLine.Clear();
					this.FlushUpdateEntities();
				}
				this.OperationMessage = "分割する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";
				this.selectEntity.Clear();
				this.SelectItem = this.selectEntity;
				// As in point mode, a preselected command ends after a single reference line.
				if (this.ObjectStart) {
					this.CommandEnd();
				}
			}
		}
		#endregion
		#region "divide methods"
		//--------------------
		// method
		//--------------------
		public Boolean DisplayOrDivide(SelectedPoint p, Boolean doDivide) {
			// Walks every selected entity and routes it by exact runtime type to its DealWith*
			// method, passing the pick point, its viewport and the layout ID. Types not listed are
			// skipped. With doDivide false the calls only move the preview. With doDivide true
			// each entity is split at its own nearest location, so one pick can split several
			// entities.
			Boolean ret = false;
			Int32 count = this.selectEntity.Count;
			Int32 i = 0;
			while (i < count) {
				// GetType equality matches the exact class only, which is why LineArrowed needs
				// its own branch even though DealWithLine treats it as a Line.
				if (this.selectEntity[i].Entity.GetType() == typeof(Line)) {
					Line line = this.selectEntity[i].Entity as Line;
					// The DealWith call comes first in the condition, so it runs for every entity.
					// ret then becomes true once any entity succeeds and stays true, which amounts
					// to ret = result || ret.
					if (this.DealWithLine(p.Point, p.Viewport, p.Layout.ID, line, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(LineArrowed)) {
					LineArrowed lineArrowed = this.selectEntity[i].Entity as LineArrowed;
					if (this.DealWithLine(p.Point, p.Viewport, p.Layout.ID, lineArrowed, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Xline)) {
					Xline xline = this.selectEntity[i].Entity as Xline;
					if (this.DealWithXline(p.Point, p.Viewport, p.Layout.ID, xline, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(InterimLine)) {
					InterimLine interimLine = this.selectEntity[i].Entity as InterimLine;
					if (this.DealWithInterimLine(p.Point, p.Viewport, p.Layout.ID, interimLine, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Circle)) {
					Circle circle = this.selectEntity[i].Entity as Circle;
					if (this.DealWithCircle(p.Point, p.Viewport, p.Layout.ID, circle, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Arc)) {
					Arc arc = this.selectEntity[i].Entity as Arc;
					if (this.DealWithArc(p.Point, p.Viewport, p.Layout.ID, arc, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Ellipse)) {
					Ellipse ellipse = this.selectEntity[i].Entity as Ellipse;
					if (this.DealWithEllipse(p.Point, p.Viewport, p.Layout.ID, ellipse, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(EllipseArc)) {
					EllipseArc ellipseArc = this.selectEntity[i].Entity as EllipseArc;
					if (this.DealWithEllipseArc(p.Point, p.Viewport, p.Layout.ID, ellipseArc, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Rectangle)) {
					Rectangle rectangle = this.selectEntity[i].Entity as Rectangle;
					if (this.DealWithRectangle(p.Point, p.Viewport, p.Layout.ID, rectangle, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(RegularPolygon)) {
					RegularPolygon regularPolygon = this.selectEntity[i].Entity as RegularPolygon;
					if (this.DealWithRegularPolygon(p.Point, p.Viewport, p.Layout.ID, regularPolygon, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Polyline)) {
					Polyline polyline = this.selectEntity[i].Entity as Polyline;
					if (this.DealWithPolyline(p.Point, p.Viewport, p.Layout.ID, polyline, doDivide) || ret) ret = true; else ret = false;
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Spline)) {
					Spline spline = this.selectEntity[i].Entity as Spline;
					if (this.DealWithSpline(p.Point, p.Viewport, p.Layout.ID, spline, doDivide) || ret) ret = true; else ret = false;
				}
				++i;
			}
			// Preview runs return false even when the cross was shown, so callers see true only
			// after a real division.
			if ((doDivide)&&(ret)) {
				GC.KeepAlive(this);
				return true;
			} else {
				return false;
			}
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithLine(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			// Projects both endpoints and the pick into the view plane and drops the pick
			// perpendicularly onto the line in XY. interpolater is the position along start→end.
			// Example: s=(0,0), e=(10,0), pick (4,3) gives foot (4,0) and t=0.4, so the split is
			// at (4,0); pick (12,1) gives t=1.2 and is refused. Strict bounds exclude the
			// endpoints, so neither piece can have zero length.
			Matrix toPaper = new Matrix();
			Line line = dbEntity as Line;
			Point crossPoint;
			// Without a viewport the plane with Z normal and X direction is used, for both the
			// forward and the back transform.
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Point s = line.StartPoint * toPaper;
			Point e = line.EndPoint * toPaper;
			Point point = p * toPaper;
			crossPoint = ValleLia.Math.Line.ProjectXY(s, e, point);
			// The interpolater is computed from plane coordinates before crossPoint is mapped
			// back, so the transform below does not affect the range test.
			Double interpolater = ValleLia.Math.Line.GetProjectInterpolaterXY(s, e, crossPoint);
			if (viewport != null) {
				// The division and the preview both need the foot in drawing coordinates, so it is
				// mapped back with the inverse plane transform.
				crossPoint *= Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				crossPoint *= Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			if ((interpolater < 1.0)&&(interpolater > 0.0)) {
				if (doDivide) {
					this.DivideLine(crossPoint, line);
				} else {
					this.SetRubberPoint(viewport, layoutID, crossPoint);
				}
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// Splits a line in place. A new entity of the same kind (LineArrowed or Line) takes the
		/// part from dp to the old end, and the original keeps its start and ends at dp. The new
		/// entity's ID is not reported, so callers cannot divide that piece again by ID.
		/// </summary>
		public void DivideLine(Point dp, Line entity) {
			Line endL = null;
			if (entity is LineArrowed) {
				endL = (Line)this.CreateEntity(typeof(LineArrowed));
			} else {
				endL = (Line)this.CreateEntity(typeof(Line));
			}
			// CopyCommonMember carries the shared properties over; the geometry is set explicitly
			// next.
			endL.CopyCommonMember(entity);
			endL.StartPoint = dp;
			endL.EndPoint = entity.EndPoint;
			// The arrow type at each end and the arrow dimensions are copied, so both halves keep
			// the original arrow settings.
			if ((entity is LineArrowed)&&(endL is LineArrowed)) {
				(endL as LineArrowed).ArrowTypeS = (entity as LineArrowed).ArrowTypeS;
				(endL as LineArrowed).ArrowTypeE = (entity as LineArrowed).ArrowTypeE;
				(endL as LineArrowed).ArrowL = (entity as LineArrowed).ArrowL;
				(endL as LineArrowed).ArrowD = (entity as LineArrowed).ArrowD;
				(endL as LineArrowed).ArrowW = (entity as LineArrowed).ArrowW;
			}
			// The original is shortened only after its EndPoint was copied into the new piece.
			// Reversing the order would give the new piece start and end both at dp.
			entity.EndPoint = dp;
			GC.KeepAlive(this);
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithXline(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			// The second point StartPoint+Vector only sets the direction, so interpolater is
			// measured in units of Vector. A two-way xline accepts any foot. A one-way xline
			// accepts only t>0, meaning the foot lies ahead of its start; there is no upper bound
			// because the ray is unbounded.
			Matrix toPaper = new Matrix();
			Xline xline = dbEntity as Xline;
			Point crossPoint;
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Point s = xline.StartPoint * toPaper;
			// Start plus Vector gives a second point on the xline, so the same projection helpers
			// as for finite lines can be used.
			Point e = (xline.StartPoint + xline.Vector) * toPaper;
			Point point = p * toPaper;
			crossPoint = ValleLia.Math.Line.ProjectXY(s, e, point);
			Double interpolater = ValleLia.Math.Line.GetProjectInterpolaterXY(s, e, crossPoint);
			if (viewport != null) {
				crossPoint *= Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				crossPoint *= Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			// Example: a one-way ray from (0,0) with Vector (1,0) and a pick at (-3,2) gives t=-3,
			// which is refused; a pick at (5,2) splits at (5,0).
			if ((xline.IsBoth)||(interpolater > 0.0)) {
				if (doDivide) {
					this.DivideXline(crossPoint, xline);
				} else {
					this.SetRubberPoint(viewport, layoutID, crossPoint);
				}
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// A two-way xline becomes two opposite rays from dp: the new xline points along -Vector
		/// and the original points along Vector. A one-way ray keeps its unbounded part from dp,
		/// and a finite Line covers old start→dp. Example: a two-way xline through the origin along
		/// +X, split at (5,0), becomes rays from (5,0) toward -X and toward +X.
		/// </summary>
		public void DivideXline(Point dp, Xline entity) {
			if (entity.IsBoth) {
				Xline endL = (Xline)this.CreateEntity(typeof(Xline));
				endL.CopyCommonMember(entity);
				endL.StartPoint = dp;
				endL.Vector = -entity.Vector;
				endL.IsBoth = false;
			} else {
				// The finite piece reads entity.StartPoint before the original is moved below, so
				// it spans exactly from the old start to dp.
				Line endL = (Line)this.CreateEntity(typeof(Line));
				endL.CopyCommonMember(entity);
				endL.StartPoint = entity.StartPoint;
				endL.EndPoint = dp;
			}
			// Applied last, after the new piece has copied the original's start and direction. The
			// original then runs from dp forward and is one-way in both cases.
			entity.StartPoint = dp;
			entity.IsBoth = false;
			GC.KeepAlive(this);
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithInterimLine(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			// Vector-style interim lines are handled like xlines, defined by start and Vector.
			// Other styles are finite from StartPoint to EndPoint and need 0<t<1.
			InterimLine interimLine = dbEntity as InterimLine;
			Matrix toPaper = new Matrix();
			// The style decides both where the second projection point comes from and which t
			// range is accepted.
			Boolean isRipped = interimLine.Style == InterimLine.StyleFlags.Vector;
			Point crossPoint;
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Point s = interimLine.StartPoint * toPaper;
			Point e;
			if (isRipped) {
				e = (interimLine.StartPoint + interimLine.Vector) * toPaper;
			} else {
				e = interimLine.EndPoint * toPaper;
			}
			Point point = p * toPaper;
			crossPoint = ValleLia.Math.Line.ProjectXY(s, e, point);
			Double interpolater = ValleLia.Math.Line.GetProjectInterpolaterXY(s, e, crossPoint);
			if (viewport != null) {
				crossPoint *= Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				crossPoint *= Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			// Accepted when a vector-style line is two-way or the foot lies ahead of its start,
			// or, for any style, when the foot lies strictly inside the start→end span.
			if (((isRipped)&&((interimLine.IsBoth)||(interpolater > 0.0)))||((interpolater < 1.0)&&(interpolater > 0.0))) {
				if (doDivide) {
					this.DivideInterimLine(crossPoint, interimLine);
				} else {
					this.SetRubberPoint(viewport, layoutID, crossPoint);
				}
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// Copy duplicates every property first, so the new piece keeps the original's
		/// style-related settings. For a two-way vector-style original the new piece becomes a
		/// one-way ray from dp along -Vector. Otherwise it becomes a StartPoint-style segment from
		/// the old start to dp.
		/// </summary>
		public void DivideInterimLine(Point dp, InterimLine entity) {
			InterimLine endL = (InterimLine)this.CreateEntity(typeof(InterimLine));
			endL.Copy(entity);
			// Only the two-way vector case yields a second ray; a one-way vector original also
			// takes the segment branch, which keeps old start→dp.
			if ((entity.Style == InterimLine.StyleFlags.Vector) && entity.IsBoth) {
				endL.StartPoint = dp;
				endL.Vector = -entity.Vector;
				endL.IsBoth = false;
			} else {
				// The old start is read before the original is moved to dp on the following lines.
				endL.StartPoint = entity.StartPoint;
				endL.EndPoint = dp;
				endL.Style = InterimLine.StyleFlags.StartPoint;
			}
			//
			entity.StartPoint = dp;
			// At this point the original already starts at dp. A vector-style original is made
			// one-way here, so it keeps only the part ahead of dp; other styles keep their
			// EndPoint and become dp→end.
			if (entity.Style == InterimLine.StyleFlags.Vector) {
				entity.IsBoth = false;
			}
			GC.KeepAlive(this);
		}
		//--------------------
  
		//--------------------
		// method
		//--------------------
		public Boolean DealWithCircle(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide, ref UInt32 newEntityID) {
			// Maps the circle into the view plane and intersects it with the line through its
			// centre and the pick. That gives two opposite points, and the one nearer the pick is
			// used. When the circle plane is seen edge-on the method returns false. When the
			// crossing count is not two, nothing happens but the result is still true.
			Circle circle = dbEntity as Circle;
			Matrix toPaper = new Matrix();
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (viewport != null) {
				fromPaper = Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Point center = circle.CenterPoint * toPaper;
			Point point = p * toPaper;
			ValleLia.Math.Circle circlePlane = new ValleLia.Math.Circle();
			circlePlane.Center = circle.CenterPoint;
			circlePlane.Radius = circle.Radius;
			circlePlane.Normal = circle.Normal;
			circlePlane.Vector = circle.Vector;
			circlePlane *= toPaper;
			// The crossing search uses the centre and the pick, both in plane coordinates, so the
			// result lies on the ray from the centre toward the pick and on its opposite.
			PointArray crossPoints = circlePlane.GetCrossPointXY(center, point);
			// The angle between the transformed normal and Z tells how the circle faces the view.
			// Near 90 degrees the circle appears as a line and no nearest point can be found this
			// way.
			Double d = Point.Angle(circlePlane.Normal, Point.ZVector);
			if (Calc.IsNearValue(d, 90.0)) {
				GC.KeepAlive(this);
				return false;
			}
			// Two crossings are expected for a normal pick. Other counts skip both the division
			// and the preview.
			if (crossPoints.Count == 2) {
				Point crossPoint = new Point();
				Point p0 = crossPoints[0];
				Point p1 = crossPoints[1];
				// Example: centre (0,0), radius 5, pick (3,0) gives crossings (5,0) and (-5,0) at
				// distances 2 and 8, so (5,0) is mapped back and used.
				if (point.DistanceXY(p0) <= point.DistanceXY(p1)) {
					crossPoint = crossPoints[0] * fromPaper;
				} else {
					crossPoint = crossPoints[1] * fromPaper;
				}
				if (doDivide) {
					newEntityID = this.DivideCircle(crossPoint, circle);
				} else {
					this.SetRubberPoint(viewport, layoutID, crossPoint);
				}
			}
			return true;
		}
		/// <summary>
		/// Convenience overload for callers that do not need the ID of the arc that replaces the
		/// circle.
		/// </summary>
		public Boolean DealWithCircle(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			UInt32 newEntityID = 0;
		    return this.DealWithCircle(p, viewport, layoutID, dbEntity, doDivide, ref newEntityID);
		}
		/// <summary>
		/// Replaces the circle with an Arc of the same centre, radius, normal and vector, starting
		/// at dp and sweeping 359.9 degrees, and deletes the circle. The returned arc ID lets
		/// DivideCircleOfEntityLine split that arc again at a second crossing.
		/// </summary>
		public UInt32 DivideCircle(Point dp, Circle entity) {
			Arc endL = (Arc)this.CreateEntity(typeof(Arc));
			endL.CopyCommonMember(entity);
			endL.Normal = entity.Normal;
			endL.Vector = entity.Vector;
			endL.CenterPoint = entity.CenterPoint;
			endL.Radius = entity.Radius;
			// Plane.GetAngle measures dp's angle around the centre from the reference direction
			// Vector, in the plane given by Normal, which is the same reference the new arc uses.
			Point pt1 = entity.Vector;
			Point pn1 = entity.Normal;
			Point pc1 = entity.CenterPoint;
			endL.StartAngle = Plane.GetAngle(pc1, pn1, pt1, dp);
			// 359.9 rather than 360 leaves a 0.1 degree gap after dp, so the arc's start and end
			// are separate points.
			endL.SweepAngle = 359.9;
			// The circle is deleted only after the arc has copied all of its properties.
			entity.Delete();
			UInt32 newEntityID = endL.ID;
			GC.KeepAlive(this);
			return newEntityID;
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithArc(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide, ref UInt32 newEntityID) {
			// Like the circle case, the arc is intersected with the line through its centre and
			// the pick. The arc's start and end points are then added as candidates, and the
			// candidate nearest the pick in XY wins. If that winner is an endpoint, the method
			// returns false, so picks nearer an end than any crossing do nothing.
			Arc arc = dbEntity as Arc;
			Int32 i;
			Matrix toPaper = new Matrix();
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (viewport != null) {
				fromPaper = Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Point center = arc.CenterPoint * toPaper;
			Point point = p * toPaper;
			ValleLia.Math.Arc arcPlane = new ValleLia.Math.Arc();
			arcPlane.Center = arc.CenterPoint;
			arcPlane.Radius = arc.Radius;
			arcPlane.StartAngle = arc.StartAngle;
			arcPlane.SweepAngle = arc.SweepAngle;
			arcPlane.Normal = arc.Normal;
			arcPlane.Vector = arc.Vector;
			arcPlane *= toPaper;
			// Edge-on test as in DealWithCircle, but here it runs before the crossing search.
			Double d = Point.Angle(arcPlane.Normal, Point.ZVector);
			if (Calc.IsNearValue(d, 90.0)) {
				GC.KeepAlive(this);
				return false;
			}
			PointArray crossPoints = arcPlane.GetCrossPointXY(center, point);
			if (crossPoints.Count > 0) {
				// Endpoints join the candidate list only when at least one real crossing exists;
				// with no crossing the method returns false.
				crossPoints.Add(arcPlane.S);
				crossPoints.Add(arcPlane.E);
				// The first candidate seeds the minimum search, and ties keep the earlier
				// candidate because the comparison is strict.
				Point pointTemp = crossPoints[0];
				Double dl = pointTemp.DistanceXY(point);
				Point crossPoint = crossPoints[0];
				i = 1;
				while (i < crossPoints.Count) {
					Point p0 = crossPoints[i];
					if (p0.DistanceXY(point) < dl) {
						Point p1 = crossPoints[i];
						dl = p1.DistanceXY(point);
						crossPoint = crossPoints[i];
					}
					++i;
				}
				// An endpoint within tolerance of S or E is refused, because splitting there would
				// leave one piece with zero sweep.
				if ((!Calc.IsNearZero(crossPoint.DistanceXY(arcPlane.S)))&&(!Calc.IsNearZero(crossPoint.DistanceXY(arcPlane.E)))) {
					crossPoint *= fromPaper;
					if (doDivide) {
						newEntityID = this.DivideArc(crossPoint, arc);
					} else {
						this.SetRubberPoint(viewport, layoutID, crossPoint);
					}
					return true;
				} else {
					return false;
				}
			} else {
				return false;
			}
		}
		/// <summary>
		/// Convenience overload that discards the ID of the arc created by a division.
		/// </summary>
		public Boolean DealWithArc(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			UInt32 newEntityID = 0;
		    return this.DealWithArc(p, viewport, layoutID, dbEntity, doDivide, ref newEntityID);
		}
		/// <summary>
		/// Splits an arc at dp's angle. The new arc runs from that angle to the original end, and
		/// the original is cut back to end there. Example: if GetAngle returns 30 for dp and the
		/// arc ends at 90, the new arc spans 30→90 and the original now ends at 30. Returns the new
		/// arc's ID.
		/// </summary>
		public UInt32 DivideArc(Point dp, Arc entity) {
			Arc endL = (Arc)this.CreateEntity(typeof(Arc));
			endL.CopyCommonMember(entity);
			endL.Normal = entity.Normal;
			endL.Vector = entity.Vector;
			endL.CenterPoint = entity.CenterPoint;
			endL.Radius = entity.Radius;
			Point pt1 = entity.Vector;
			Point pn1 = entity.Normal;
			Point pc1 = entity.CenterPoint;
			endL.StartAngle = Plane.GetAngle(pc1, pn1, pt1, dp);
			// The original EndAngle is read before it is overwritten on the next line.
			endL.EndAngle = entity.EndAngle;
			// The original and the new piece share the angle at dp, so together they cover the
			// same span as before.
			entity.EndAngle = endL.StartAngle;
			UInt32 newEntityID = endL.ID;
			GC.KeepAlive(this);
			return newEntityID;
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithEllipse(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide, ref UInt32 newEntityID) {
			// Same approach as DealWithCircle: the ellipse in plane coordinates is intersected
			// with the line through its centre and the pick, and the nearer of two crossings is
			// used. Edge-on ellipses return false, and other crossing counts do nothing but still
			// return true.
			Ellipse ellipse = dbEntity as Ellipse;
			Matrix toPaper = new Matrix();
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (viewport != null) {
				fromPaper = Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Point center = ellipse.CenterPoint * toPaper;
			Point point = p * toPaper;
			ValleLia.Math.Ellipse ellipsePlane = new ValleLia.Math.Ellipse();
			ellipsePlane.Center = ellipse.CenterPoint;
			ellipsePlane.XRadius = ellipse.RadiusX;
			ellipsePlane.YRadius = ellipse.RadiusY;
			ellipsePlane.Normal = ellipse.Normal;
			ellipsePlane.Vector = ellipse.Vector;
			ellipsePlane *= toPaper;
			Double d = Point.Angle(ellipsePlane.Normal, Point.ZVector);
			if (Calc.IsNearValue(d, 90.0)) {
				GC.KeepAlive(this);
				return false;
			}
			PointArray crossPoints = ellipsePlane.GetCrossPointXY(center, point);
			if (crossPoints.Count == 2) {
				Point crossPoint = new Point();
				Point p0 = crossPoints[0];
				Point p1 = crossPoints[1];
				// Distance here is the full point distance in plane coordinates, where the circle
				// case uses DistanceXY.
				if (point.Distance(p0) <= point.Distance(p1)) {
					crossPoint = crossPoints[0] * fromPaper;
				} else {
					crossPoint = crossPoints[1] * fromPaper;
				}
				if (doDivide) {
					newEntityID = this.DivideEllipse(crossPoint, ellipse);
				} else {
					this.SetRubberPoint(viewport, layoutID, crossPoint);
				}
			}
			return true;
		}
		public Boolean DealWithEllipse(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			UInt32 newEntityID = 0;
		    return this.DealWithEllipse(p, viewport, layoutID, dbEntity, doDivide, ref newEntityID);
		}
		/// <summary>
		/// Replaces the full ellipse with an EllipseArc of the same centre, radii, normal and
		/// vector, starting at dp's angle from Vector and sweeping 359.9 degrees, and deletes the
		/// ellipse. Returns the new ID so a second crossing can split it.
		/// </summary>
		public UInt32 DivideEllipse(Point dp, Ellipse entity) {
			EllipseArc endL = (EllipseArc)this.CreateEntity(typeof(EllipseArc));
			endL.CopyCommonMember(entity);
			endL.Normal = entity.Normal;
			endL.Vector = entity.Vector;
			endL.CenterPoint = entity.CenterPoint;
			endL.RadiusX = entity.RadiusX;
			endL.RadiusY = entity.RadiusY;
			Point pt1 = entity.Vector;
			Point pn1 = entity.Normal;
			Point pc1 = entity.CenterPoint;
			endL.StartAngle = Plane.GetAngle(pc1, pn1, pt1, dp);
			// As for circles, the 0.1 degree gap keeps the start and end of the elliptical arc
			// apart.
			endL.SweepAngle = 359.9;
			entity.Delete();
			UInt32 newEntityID = endL.ID;
			GC.KeepAlive(this);
			return newEntityID;
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithEllipseArc(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide, ref UInt32 newEntityID) {
			// Elliptical arc counterpart of DealWithArc: crossings with the centre→pick line plus
			// both end points compete, the nearest in XY wins, and a winning endpoint means false.
			EllipseArc ellipseArc = dbEntity as EllipseArc;
			Int32 i;
			Matrix toPaper = new Matrix();
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (viewport != null) {
				fromPaper = Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Point center = ellipseArc.CenterPoint * toPaper;
			Point point = p * toPaper;
			ValleLia.Math.EllipseArc ellipseArcPlane = new ValleLia.Math.EllipseArc();
			ellipseArcPlane.Center = ellipseArc.CenterPoint;
			ellipseArcPlane.XRadius = ellipseArc.RadiusX;
			ellipseArcPlane.YRadius = ellipseArc.RadiusY;
			ellipseArcPlane.StartAngle = ellipseArc.StartAngle;
			ellipseArcPlane.SweepAngle = ellipseArc.SweepAngle;
			ellipseArcPlane.Normal = ellipseArc.Normal;
			ellipseArcPlane.Vector = ellipseArc.Vector;
			ellipseArcPlane *= toPaper;
			Double d = Point.Angle(ellipseArcPlane.Normal, Point.ZVector);
			if (Calc.IsNearValue(d, 90.0)) {
				GC.KeepAlive(this);
				return false;
			}
			// With no crossing the endpoints are not considered and the method returns false.
			PointArray crossPoints = ellipseArcPlane.GetCrossPointXY(center, point);
			if (crossPoints.Count > 0) {
				crossPoints.Add(ellipseArcPlane.S);
				crossPoints.Add(ellipseArcPlane.E);
				Point pointTemp = crossPoints[0];
				Double dl = pointTemp.DistanceXY(point);
				Point crossPoint = crossPoints[0];
				i = 1;
				while (i < crossPoints.Count) {
					Point p0 = crossPoints[i];
					if (p0.DistanceXY(point) < dl) {
						Point p1 = crossPoints[i];
						dl = p1.DistanceXY(point);
						crossPoint = crossPoints[i];
					}
					++i;
				}
				// Refusing a split at either end keeps both resulting pieces non-empty.
				if ((!Calc.IsNearZero(crossPoint.DistanceXY(ellipseArcPlane.S)))&&(!Calc.IsNearZero(crossPoint.DistanceXY(ellipseArcPlane.E)))) {
					crossPoint *= fromPaper;
					if (doDivide) {
						newEntityID = this.DivideEllipseArc(crossPoint, ellipseArc);
					} else {
						this.SetRubberPoint(viewport, layoutID, crossPoint);
					}
					return true;
				} else {
					return false;
				}
			} else {
				return false;
			}
		}
		public Boolean DealWithEllipseArc(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			UInt32 newEntityID = 0;
		    return this.DealWithEllipseArc(p, viewport, layoutID, dbEntity, doDivide, ref newEntityID);
		}
		/// <summary>
		/// Splits an elliptical arc the same way DivideArc splits a circular one: the new piece
		/// runs from dp's angle to the old end angle, and the original now ends at that angle.
		/// Returns the new piece's ID.
		/// </summary>
		public UInt32 DivideEllipseArc(Point dp, EllipseArc entity) {
			EllipseArc endL = (EllipseArc)this.CreateEntity(typeof(EllipseArc));
			endL.CopyCommonMember(entity);
			endL.Normal = entity.Normal;
			endL.Vector = entity.Vector;
			endL.CenterPoint = entity.CenterPoint;
			endL.RadiusX = entity.RadiusX;
			endL.RadiusY = entity.RadiusY;
			Point pt1 = entity.Vector;
			Point pn1 = entity.Normal;
			Point pc1 = entity.CenterPoint;
			endL.StartAngle = Plane.GetAngle(pc1, pn1, pt1, dp);
			// The old end angle is copied before the original is cut back on the next line.
			endL.EndAngle = entity.EndAngle;
			entity.EndAngle = endL.StartAngle;
			UInt32 newEntityID = endL.ID;
			GC.KeepAlive(this);
			return newEntityID;
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithRectangle(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide, UInt32Collection newEntityIDs) {
			Rectangle rectangle = dbEntity as Rectangle;
			Matrix toPaper = new Matrix();
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Point referenceVector = Point.ZVector;
			// The normal is mapped into the plane before it is compared with Z, so "edge-on"
			// refers to this view.
			Double dg = Point.Angle(rectangle.Normal * toPaper, referenceVector);
			if (Calc.IsNearValue(dg, 90.0)) {
				GC.KeepAlive(this);
				return false;
			}
			// Corner order matters: consecutive entries are the sides, and the last wraps to the
			// first.
			Point[] plane = new Point[4];
			plane[0] = rectangle.RightTopPoint * toPaper;
			plane[1] = rectangle.LeftTopPoint * toPaper;
			plane[2] = rectangle.LeftBottomPoint * toPaper;
			plane[3] = rectangle.RightBottomPoint * toPaper;
			if (doDivide) {
				// GetDividePointOfLines returns drawing coordinates, so toPaper maps the result
				// back into the plane where the corner array lives, as DivideRectangle expects.
				Point crossPoint = this.GetDividePointOfLines(p, viewport, plane, true) * toPaper;
				this.DivideRectangle(viewport, crossPoint, rectangle, plane, newEntityIDs);
			} else {
				// The preview needs drawing coordinates, which GetDividePointOfLines already
				// returns.
				Point crossPoint = this.GetDividePointOfLines(p, viewport, plane, true);
				this.SetRubberPoint(viewport, layoutID, crossPoint);
			}
			return true;
		}
		/// <summary>
		/// Convenience overload that discards the IDs of the lines that replace the rectangle.
		/// </summary>
		public Boolean DealWithRectangle(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			UInt32Collection newEntityIDs = new UInt32Collection();
		    return this.DealWithRectangle(p, viewport, layoutID, dbEntity, doDivide, newEntityIDs);
		}
		/// <summary>
		/// Explodes the outline into Lines. If dp is on a corner, each of the four sides becomes
		/// one Line. Otherwise the side containing dp is found and split. Example: dp on side 1
		/// (between points[1] and points[2]) gives the ring dp, p1, p0, p3, p2, which closes back
		/// to dp and yields five lines: dp–p1, p1–p0, p0–p3, p3–p2 and p2–dp. Every new ID is
		/// appended to newEntityIDs, and the rectangle is deleted.
		/// </summary>
		public void DivideRectangle(Viewport viewport, Point dp, Rectangle entity, Point[] points, UInt32Collection newEntityIDs) {
			Matrix fromPaper = new Matrix();
			if (viewport != null) {
				fromPaper = Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			//
			Boolean onPassPoint = false;
			// Stays 0 when no side is found to contain dp, so side 0 is used then.
			Int32 index = 0;
			Int32 idex = 0;
			while (idex < points.Length) {
				// dp and the corners are both in plane coordinates, so this XY distance test
				// compares like with like.
				if (Calc.IsNearZero(dp.DistanceXY(points[idex]))) {
					onPassPoint = true;
					break;
				}
				++idex;
			}
			// Splitting at a corner adds no vertex; the outline is just turned into separate
			// sides.
			if (onPassPoint) {
				Int32 count = points.Length;
				Line[] endLines = new Line[count];
				Int32 k = 0;
				while (k < count) {
					Int32 index1;
					// The side index wraps, so the last side joins the final corner to corner 0.
					if ((k + 1) != count) {
						index1 = k + 1;
					} else {
						index1 = 0;
					}
					endLines[k] = (Line)this.CreateEntity(typeof(Line));
					endLines[k].CopyCommonMember(entity);
					endLines[k].StartPoint = points[k] * fromPaper;
					endLines[k].EndPoint = points[index1] * fromPaper;
					newEntityIDs.Add(endLines[k].ID);
					++k;
				}
			} else {
				idex = 0;
				while (idex < points.Length) {
					Int32 index1;
					if ((idex + 1) != points.Length) {
						index1 = idex + 1;
					} else {
						index1 = 0;
					}
					// For a side A=points[idex], B=points[idex+1], dp lies between them exactly
					// when A−dp and dp−B point the same way, which is an angle near 0. Example:
					// A=(0,0), B=(10,0), dp=(4,0): (−4,0) and (−6,0) are parallel, so this side is
					// chosen.
					Point vector = dp - points[index1];
					if (Angle.IsNear(Point.Angle(points[idex] - dp, vector), 0.0)) {
						index = idex;
						break;
					}
					++idex;
				}


				// The split side contributes two lines, so there is one more line than corners.
				Line[] endL = new Line[points.Length + 1];
				PointArray points1 = new PointArray();
				// The ring starts at dp, goes backward from the split side's first corner down to
				// corner 0, then from the last corner down to index+1, and then closes back to dp.
				points1.Add(dp * fromPaper);
				Int32 i = index;
				while (i >= 0) {
					points1.Add(points[i] * fromPaper);
					--i;
				}
				i = points.Length - 1;
				while (i > index) {
					points1.Add(points[i] * fromPaper);
					--i;
				}
				// Consecutive ring entries, with the last wrapping to the first, become the start
				// and end of each new line; all are mapped back to drawing coordinates.
				Int32 j = 0;
				while (j < (points.Length + 1)) {
					Int32 index1;
					if ((j + 1) != (points.Length + 1)) {
						index1 = j + 1;
					} else {
						index1 = 0;
					}
					endL[j] = (Line)this.CreateEntity(typeof(Line));
					endL[j].CopyCommonMember(entity);
					endL[j].StartPoint = points1[j];
					endL[j].EndPoint = points1[index1];
					newEntityIDs.Add(endL[j].ID);
					++j;
				}
			}
			// The rectangle is deleted only after every replacement line has copied its common
			// members.
			entity.Delete();
			GC.KeepAlive(this);
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithRegularPolygon(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide, UInt32Collection newEntityIDs) {
			RegularPolygon regularPolygon = dbEntity as RegularPolygon;
			Matrix toPaper = new Matrix();
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Point referenceVector = Point.ZVector;
			Double dg = Point.Angle(regularPolygon.Normal * toPaper, referenceVector);
			if (Calc.IsNearValue(dg, 90.0)) {
				GC.KeepAlive(this);
				return false;
			}
			// One slot per corner; consecutive corners form the sides, and the last wraps to
			// corner 0.
			Point[] plane = new Point[regularPolygon.Corners];
			Int32 i = 0;
			while (i < regularPolygon.Corners) {
				plane[i] = regularPolygon.get_PassPoint(i) * toPaper;
				++i;
			}
			if (doDivide) {
				// As for rectangles, the drawing-coordinate result is mapped back into the plane
				// of the corner array.
				Point crossPoint = this.GetDividePointOfLines(p, viewport, plane, true) * toPaper;
				this.DivideRegularPolygon(viewport, crossPoint, regularPolygon, plane, newEntityIDs);
			} else {
				Point crossPoint = this.GetDividePointOfLines(p, viewport, plane, true);
				this.SetRubberPoint(viewport, layoutID, crossPoint);
			}
			return true;
		}
		public Boolean DealWithRegularPolygon(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			UInt32Collection newEntityIDs = new UInt32Collection();
		    return this.DealWithRegularPolygon(p, viewport, layoutID, dbEntity, doDivide, newEntityIDs);
		}
		/// <summary>
		/// Same algorithm as DivideRectangle for any corner count n. A split at a corner gives n
		/// lines. A split on a side gives n+1 lines, starting and ending at dp. The polygon is
		/// deleted afterwards.
		/// </summary>
		public void DivideRegularPolygon(Viewport viewport, Point dp, RegularPolygon entity, Point[] points, UInt32Collection newEntityIDs) {
			Matrix fromPaper = new Matrix();
			if (viewport != null) {
				fromPaper = Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			//
			Boolean onPassPoint = false;
			Int32 index = 0;
			Int32 idex = 0;
			while (idex < points.Length) {
				if (Calc.IsNearZero(dp.DistanceXY(points[idex]))) {
					onPassPoint = true;
					break;
				}
				++idex;
			}
			// Corner hit: each side becomes its own Line, with no extra vertex.
			if (onPassPoint) {
				Int32 count = points.Length;
				Line[] endLines = new Line[count];
				Int32 k = 0;
				while (k < count) {
					Int32 index1;
					if ((k + 1) != count) {
						index1 = k + 1;
					} else {
						index1 = 0;
					}
					endLines[k] = (Line)this.CreateEntity(typeof(Line));
					endLines[k].CopyCommonMember(entity);
					endLines[k].StartPoint = points[k] * fromPaper;
					endLines[k].EndPoint = points[index1] * fromPaper;
					newEntityIDs.Add(endLines[k].ID);
					++k;
				}
			} else {
				// Searches for the side whose endpoints lie on opposite sides of dp, using the
				// same parallel-vector test as the rectangle.
				idex = 0;
				while (idex < points.Length) {
					Int32 index1;
					if ((idex + 1) != points.Length) {
						index1 = idex + 1;
					} else {
						index1 = 0;
					}
					Point vector = dp - points[index1];
					if (Angle.IsNear(Point.Angle(points[idex] - dp, vector), 0.0)) {
						index = idex;
						break;
					}
					++idex;
				}


				// Ring order: dp, corners index down to 0, the last corner down to index+1, then
				// back to dp.
				Line[] endL = new Line[points.Length + 1];
				PointArray points1 = new PointArray();
				points1.Add(dp * fromPaper);
				Int32 i = index;
				while (i >= 0) {
					points1.Add(points[i] * fromPaper);
					--i;
				}
				i = points.Length - 1;
				while (i > index) {
					points1.Add(points[i] * fromPaper);
					--i;
				}
				Int32 j = 0;
				while (j < (points.Length + 1)) {
					Int32 index1;
					if ((j + 1) != (points.Length + 1)) {
						index1 = j + 1;
					} else {
						index1 = 0;
					}
					endL[j] = (Line)this.CreateEntity(typeof(Line));
					endL[j].CopyCommonMember(entity);
					endL[j].StartPoint = points1[j];
					endL[j].EndPoint = points1[index1];
					newEntityIDs.Add(endL[j].ID);
					++j;
				}
			}
			// Deleted after all replacement lines exist; their IDs are already in newEntityIDs.
			entity.Delete();
			GC.KeepAlive(this);
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithPolyline(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide, ref UInt32 newEntityID) {
			Polyline polyline = dbEntity as Polyline;
			Matrix toPaper = new Matrix();
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			// Pass points are transformed into the plane once and reused both for the
			// nearest-point search and for the division.
			Point[] plane = new Point[polyline.Count];
			Int32 i1 = 0;
			while (i1 < polyline.Count) {
				plane[i1] = polyline.get_PassPoint(i1) * toPaper;
				++i1;
			}
			// The result comes back in drawing coordinates, so it is mapped into the plane to
			// compare with the plane vertices.
			Point crossPoint = this.GetDividePointOfLines(p, viewport, plane, polyline.Closed) * toPaper;
			Boolean divideByPassPoint = false;
			Int32 i = -1;
			Int32 idex = 0;
			while (idex < plane.Length) {
				if (Calc.IsNearZero(crossPoint.DistanceXY(plane[idex]))) {
					i = idex;
					divideByPassPoint = true;
					break;
				}
				++idex;
			}
			// For open polylines a vertex hit is accepted only at interior vertices, and i keeps
			// that vertex index.
			if (polyline.Closed == false && divideByPassPoint == true) {
				if (i == 0 || i == (plane.Length - 1)) {
					GC.KeepAlive(this);
					return false;
				}
			} else {
				// Closed polylines hit at a vertex keep the vertex index. Non-vertex hits search
				// for the segment with the same parallel-vector test used for rectangles, starting
				// from i=-1.
				if (divideByPassPoint == false) {
					idex = 0;
					while (idex < plane.Length) {
						Int32 index1;
						if ((idex + 1) != plane.Length) {
							index1 = idex + 1;
						} else {
							index1 = 0;
						}
						Point vector = crossPoint - plane[index1];
						if (Angle.IsNear(Point.Angle(plane[idex] - crossPoint, vector), 0.0)) {
							i = idex;
							break;
						}
						++idex;
					}
				}
			}
			// With doDivide false only the preview moves; no vertex or segment index is used.
			if (doDivide) {
				newEntityID = this.DividePolyline(viewport, crossPoint, polyline, plane, polyline.Closed, divideByPassPoint, i);
			} else {
				// The preview point is recomputed in drawing coordinates rather than reusing the
				// plane-space crossPoint.
				Point crossPoint1 = this.GetDividePointOfLines(p, viewport, plane, polyline.Closed);
				this.SetRubberPoint(viewport, layoutID, crossPoint1);
			}
			return true;
		}
		/// <summary>
		/// Convenience overload that discards the ID returned by DividePolyline.
		/// </summary>
		public Boolean DealWithPolyline(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			UInt32 newEntityID = 0;
		    return this.DealWithPolyline(p, viewport, layoutID, dbEntity, doDivide, ref newEntityID);
		}
		/// <summary>
		/// Splits a polyline whose points are in plane coordinates. A closed polyline is reopened
		/// in place so that it starts and ends at the split point, and its own ID is returned. An
		/// open polyline keeps its first part, and a new Polyline receives the rest; the new one's
		/// ID is returned.
		/// </summary>
		public UInt32 DividePolyline(Viewport viewport, Point dp, Polyline entity, Point[] points, Boolean closed, Boolean divideByPassPoint, Int32 index) {
			Matrix fromPaper = new Matrix();
			if (viewport != null) {
				fromPaper = Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			UInt32 newEntityID = 0;
			// Closed case example with vertices v0..v3: a split inside segment 1 gives dp, v1, v0,
			// v3, v2, dp, while a split at vertex 2 gives v2, v1, v0, v3, v2. The walk runs
			// backward, so vertex order is reversed.
			if (closed == true) {
				entity.ClearPoints();
				entity.Closed = false;
				// A vertex split starts and ends at that vertex: the first loop includes it going
				// down, and the second ends on it coming back.
				if (divideByPassPoint) {
					for (Int32 i = index; i >= 0; i--) {
						entity.Add(points[i] * fromPaper);
					}
					for (Int32 i = (points.Length - 1); i >= index; i--) {
						entity.Add(points[i] * fromPaper);
					}
				} else {
					// A segment split adds dp at both ends around the reversed vertex list.
					entity.Add(dp * fromPaper);
					for (Int32 i = index; i >= 0; i--) {
						entity.Add(points[i] * fromPaper);
					}
					for (Int32 i = points.Length - 1; i > index; i--) {
						entity.Add(points[i] * fromPaper);
					}
					entity.Add(dp * fromPaper);
				}
				newEntityID = entity.ID;
			} else {
				// Open case example with v0..v4: a split inside segment 2 leaves the original as
				// v0, v1, v2, dp and gives the new piece dp, v3, v4. A split at vertex 2 leaves
				// v0, v1, v2 and gives v2, v3, v4, so the vertex is shared.
				Polyline endL = (Polyline)this.CreateEntity(typeof(Polyline));
				entity.ClearPoints();
				// The original's points were cleared and are refilled with vertices 0..index from
				// the plane array, mapped back to drawing coordinates.
				for (Int32 i = 0; i <= index; i++) {
					entity.Add(points[i] * fromPaper);
				}
				// After the common members are copied, the new piece has Closed forced off and its
				// point list cleared, so it holds only the vertices added below.
				endL.CopyCommonMember(entity);
				endL.Closed = false;
				endL.ClearPoints();
				// A segment split puts dp at the end of the first piece and at the start of the
				// second.
				if (!divideByPassPoint) {
					entity.Add(dp * fromPaper);
					endL.Add(dp * fromPaper);
					// index moves past the segment's first vertex, which the original already
					// holds, so the copy below starts at the next vertex.
					index++;
				}
				// For a vertex split index is unchanged, so the shared vertex starts the new
				// piece.
				for (Int32 i = index; i < points.Length; i++) {
					endL.Add(points[i] * fromPaper);
				}
				
				// The caller uses this ID to find the new piece and offer it later crossings.
				newEntityID = endL.ID;
			}
			GC.KeepAlive(this);
			return newEntityID;
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Boolean DealWithSpline(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide, ref UInt32 newEntityID) {
			Spline spline = dbEntity as Spline;
			Matrix toPaper = new Matrix();
			if (viewport != null) {
				toPaper = Matrix.ToPlane(viewport.Normal, viewport.Vector);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Point[] plane = new Point[spline.Count];
			Int32 i1 = 0;
			while (i1 < spline.Count) {
				plane[i1] = spline.get_PassPoint(i1) * toPaper;
				++i1;
			}
			Point crossPoint = this.GetDividePointOfLines(p, viewport, plane, spline.Closed) * toPaper;
			Boolean divideByPassPoint = false;
			Int32 i = -1;
			Int32 idex = 0;
			while (idex < plane.Length) {
				if (Calc.IsNearZero(crossPoint.DistanceXY(plane[idex]))) {
					i = idex;
					divideByPassPoint = true;
					break;
				}
				++idex;
			}
			// An open spline cut at its first or last pass point would leave an empty piece, so it
			// returns false.
			if (spline.Closed == false && divideByPassPoint == true) {
				if (i == 0 || i == (plane.Length - 1)) {
					GC.KeepAlive(this);
					return false;
				}
			} else {
				if (divideByPassPoint == false) {
					idex = 0;
					while (idex < plane.Length) {
						Int32 index1;
						if ((idex + 1) != plane.Length) {
							index1 = idex + 1;
						} else {
							index1 = 0;
						}
						Point vector = crossPoint - plane[index1];
						if (Angle.IsNear(Point.Angle(plane[idex] - crossPoint, vector), 0.0)) {
							i = idex;
							break;
						}
						++idex;
					}
				}
			}
			if (doDivide) {
				// DivideSpline rebuilds pass points; it does not compute positions along the
				// curve.
				newEntityID = this.DivideSpline(viewport, crossPoint, spline, plane, spline.Closed, divideByPassPoint, i);
			} else {
				Point crossPoint1 = this.GetDividePointOfLines(p, viewport, plane, spline.Closed);
				this.SetRubberPoint(viewport, layoutID, crossPoint1);
			}
			return true;
		}
		public Boolean DealWithSpline(Point p, Viewport viewport, UInt32 layoutID, DbEntity dbEntity, Boolean doDivide) {
			UInt32 newEntityID = 0;
		    return this.DealWithSpline(p, viewport, layoutID, dbEntity, doDivide, ref newEntityID);
		}
		/// <summary>
		/// Same reordering as DividePolyline, applied to spline pass points. A closed spline is
		/// reopened in place with dp at both ends (or the hit vertex at both ends), and its own ID
		/// is returned. An open spline is cut into the original and a new Spline, and the new one's
		/// ID is returned.
		/// </summary>
		public UInt32 DivideSpline(Viewport viewport, Point dp, Spline entity, Point[] points, Boolean closed, Boolean divideByPassPoint, Int32 index) {
			Matrix fromPaper = new Matrix();
			if (viewport != null) {
				fromPaper = Matrix.FromPlane(viewport.Normal, viewport.Vector);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			UInt32 newEntityID = 0;
			// The closed case walks vertices backward from the split, so pass-point order
			// reverses, just as for polylines.
			if (closed == true) {
				entity.ClearPoints();
				entity.Closed = false;
				if (divideByPassPoint) {
					for (Int32 i = index; i >= 0; i--) {
						entity.Add(points[i] * fromPaper);
					}
					for (Int32 i = (points.Length - 1); i >= index; i--) {
						entity.Add(points[i] * fromPaper);
					}
				} else {
					entity.Add(dp * fromPaper);
					for (Int32 i = index; i >= 0; i--) {
						entity.Add(points[i] * fromPaper);
					}
					for (Int32 i = points.Length - 1; i > index; i--) {
						entity.Add(points[i] * fromPaper);
					}
					entity.Add(dp * fromPaper);
				}
				newEntityID = entity.ID;
			} else {
				
				// The new spline is created before the original's points are cleared and rebuilt.
				Spline endL = (Spline)this.CreateEntity(typeof(Spline));
				entity.ClearPoints();
				for (Int32 i = 0; i <= index; i++) {
					entity.Add(points[i] * fromPaper);
				}
				endL.CopyCommonMember(entity);
				endL.Closed = false;
				endL.ClearPoints();
				// A segment split shares dp between the two pieces and moves index past the
				// segment's first vertex.
				if (!divideByPassPoint) {
					entity.Add(dp * fromPaper);
					endL.Add(dp * fromPaper);
					index++;
				}
				for (Int32 i = index; i < points.Length; i++) {
					endL.Add(points[i] * fromPaper);
				}
				
				newEntityID = endL.ID;
			}
			GC.KeepAlive(this);
			return newEntityID;
		}
		//--------------------

		//--------------------
		// method
		//--------------------
		public Point GetDividePointOfLines(Point p, Viewport viewport, Point[] points, Boolean closed) {
			Int32 i;
			Point crossPoint;
			Double crossPointInterpolater;
			Int32 k;
			Int32 l;
			Point crossPointTemp = new Point();
			Int32 entityCount = points.Length;
			// No vertices: the pick itself is returned, unprojected.
			if (entityCount == 0) {
				return p;
			}
			// A single vertex is returned as it is, with no plane mapping applied.
			if (entityCount == 1) {
				return points[0];
			}
			Point vector;
			Point normal;
			if (viewport != null) {
				vector = viewport.Vector;
				normal = viewport.Normal;
			} else {
				vector = Point.XVector;
				normal = Point.ZVector;
			}
			// The same plane as the callers' toPaper, so p ends up in the frame of points.
			Matrix toPaper = Matrix.ToPlane(normal, vector);
			Point point = p * toPaper;
			// Segment 0 is handled before the loop, and its foot counts only if it lies inside the
			// segment.
			crossPoint = ValleLia.Math.Line.ProjectXY(points[0], points[1], point);
			crossPointInterpolater = ValleLia.Math.Line.GetProjectInterpolaterXY(points[0], points[1], crossPoint);
			Double dl = 0.0;
			Boolean crossPointUsedLocalPre = false;
			// Both bounds are inclusive here, unlike DealWithLine, so a foot exactly on a vertex
			// still counts as a segment hit.
			if (crossPointInterpolater <= 1.0 && crossPointInterpolater >= 0.0) {
				dl = crossPoint.DistanceXY(point);
				crossPointUsedLocalPre = true;
			}
			// k limits the loop: for a closed path the loop reaches the closing segment, and for
			// an open path it stops at the last real segment.
			k = points.Length;
			if (!closed) {
				k--;
			}
			l = 1;
			// Tests segments l→l+1 for l from 1 to k−1, keeping the nearest in-range foot in
			// crossPoint and dl.
			while (l < k) {
				i = l + 1;
				// Only a closed path wraps its last vertex back to vertex 0.
				if ((l + 1) == points.Length) {
					if (closed) {
						i = 0;
					}
				}
				crossPointTemp = ValleLia.Math.Line.ProjectXY(points[l], points[i], point);
				crossPointInterpolater = ValleLia.Math.Line.GetProjectInterpolaterXY(points[l], points[i], crossPointTemp);
				// The first in-range foot found after an out-of-range segment 0 becomes the
				// initial best.
				if (crossPointInterpolater <= 1.0 && crossPointInterpolater >= 0.0) {
				if (crossPointUsedLocalPre) {
					if (crossPointTemp.DistanceXY(point) < dl) {
					crossPoint = crossPointTemp;
					dl = crossPointTemp.DistanceXY(point);
				}
				} else {
					crossPoint = crossPointTemp;
					dl = crossPointTemp.DistanceXY(point);
					crossPointUsedLocalPre = true;
				}
				} 
				l++;
			}
			// Vertices compete with the best foot; a vertex must be strictly nearer to replace it.
			i = 0;
			// When no foot fell inside any segment, vertex 0 seeds the search, so the result is
			// the nearest vertex.
			if (!crossPointUsedLocalPre) {
				i = 1;
				crossPoint = points[0];
				dl = point.DistanceXY(points[0]);
			} 
			while (i < points.Length) {
				if (point.DistanceXY(points[i]) < dl) {
					crossPoint = points[i];
					dl = point.DistanceXY(points[i]);
				}
				i++;
			}
			// The result is mapped back to drawing coordinates; callers that need plane
			// coordinates map it again with toPaper.
			Matrix fromPaper = Matrix.FromPlane(normal, vector);
			crossPoint *= fromPaper;
			GC.KeepAlive(this);
			return crossPoint;
		}
		/// <summary>
		/// Moves the single preview cross to dp and shows it on the given layout. With a viewport,
		/// dp is converted through viewport.PointToPaper before use; without one it is used as it
		/// is.
		/// </summary>
		public void SetRubberPoint(Viewport viewport, UInt32 layoutID, Point dp) {
			if (viewport != null) {
				Point vv = viewport.PointToPaper(dp);
				this.rubberPoint.Location = vv;
			} else {
				this.rubberPoint.Location = dp;
			}
			// The layout ID tells the preview group where to draw, so hovering over different
			// layouts moves it.
			this.rubberItem.LayoutID = layoutID;
			this.rubberItem.Visible = true;
		}
		#endregion
		#region "check and event methods"
		//--------------------
		// check entity method
		//--------------------
		private static Boolean CheckEntity(DbEntity entity) {
			if (entity == null) {
				return false;
			}
			// Each type listed here has a matching branch in DisplayOrDivide and
			// DisplayOrDivideOfEntityLine; adding a type here without a branch would let it be
			// selected but never divided.
			if ((entity.GetType() != typeof(Line))
				&&(entity.GetType() != typeof(LineArrowed))
				&&(entity.GetType() != typeof(Xline))
				&&(entity.GetType() != typeof(InterimLine))
				&&(entity.GetType() != typeof(Circle))
				&&(entity.GetType() != typeof(Arc))
				&&(entity.GetType() != typeof(Ellipse))
				&&(entity.GetType() != typeof(EllipseArc))
				&&(entity.GetType() != typeof(Rectangle))
				&&(entity.GetType() != typeof(RegularPolygon))
				&&(entity.GetType() != typeof(Polyline))
				&&(entity.GetType() != typeof(Spline))) {
				return false;
			}
			// Refused even though InterimLine is in the list above.
			if ((entity.GetType() == typeof(InterimLine))&&((entity as InterimLine).IsCrossLine)) {
				return false;
			}
			return true;
		}
		//--------------------
		// divide point checked changed event method
		//--------------------
		private void DividePointCheckedChanged(Object sender, EventArgs e) {
			// The null checks cover events raised before OnInitialize finished building the
			// previews.
			if ((this.SelectItem != (SelectItem)this.selectEntity)&&(this.rubberItem != null)&&(this.rubberItemLine != null)) {
				if (this.divideOnePointPanel.IsDividePoint) {
					this.rubberItem.Visible = true;
					this.rubberItemLine.Visible = false;
					this.OperationMessage = "分割する位置を指定します";
					this.SelectItem = this.selectPoint;
					// Stale picks from an earlier visit to this stage are dropped, so the next
					// pick alone decides the split.
					this.selectPoint.Clear();
				} else {
					this.rubberItem.Visible = false;
					this.rubberItemLine.Visible = true;
					this.OperationMessage = "基準とする直線を選択します。";
					this.SelectItem = this.selectLine;
					// Likewise, a previously picked reference line must not be reused after
					// switching back.
					this.selectLine.Clear();
				}
				GC.KeepAlive(this);
			}
		}
		//--------------------
		// divide point checked changed by context event method
		//--------------------
		private void DividePointCheckedChangedByContext(Object sender, EventArgs e) {
			DivideOnePointContextPanel contextPanel = sender as DivideOnePointContextPanel;
			if (contextPanel != null) {
				// Assigning the main panel's flag is the only effect; any stage switch comes from
				// that panel's own event.
				this.divideOnePointPanel.IsDividePoint = contextPanel.IsDividePoint;
			}
			GC.KeepAlive(this);
		}
		#endregion
		#region "super methods 1 divide"
		//--------------------
		// method
		//--------------------
		public Boolean DisplayOrDivideOfEntityLine(SelectedLine p, Boolean doDivide) {
			Boolean divided = false;
			Int32 count = this.selectEntity.Count;
			Int32 i = 0;
			while (i < count) {
				// divided is assigned, not OR-ed, for each routed entity; the helpers receive
				// doDivide as their displayed argument.
				if (this.selectEntity[i].Entity.GetType() == typeof(Line)) {
					divided = this.DivideLineOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(LineArrowed)) {
					divided = this.DivideLineArrowedOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Xline)) {
					divided = this.DivideXlineOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(InterimLine)) {
					divided = this.DivideInterimLineOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Circle)) {
					divided = this.DivideCircleOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Arc)) {
					divided = this.DivideArcOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Ellipse)) {
					divided = this.DivideEllipseOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(EllipseArc)) {
					divided = this.DivideEllipseArcOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Rectangle)) {
					divided = this.DivideRectangleOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(RegularPolygon)) {
					divided = this.DivideRegularPolygonOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Polyline)) {
					divided = this.DividePolylineOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				} else if (this.selectEntity[i].Entity.GetType() == typeof(Spline)) {
					divided = this.DivideSplineOfEntityLine(this.selectEntity[i].Entity, p, doDivide);
				}
				++i;
			}
			if ((doDivide)&&(divided)) {
				GC.KeepAlive(this);
				return true;
			} else {
				return false;
			}
		}
		//--------------------
		#endregion
		#region "super methods 3 divide line"
		//--------------------
		// method
		//--------------------
		private Boolean DivideLineOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Line line = dbEntity as Line;
			Point crossPointTemp = new Point();
			// Both segments go through the same fromPaper transform, so the crossing is computed
			// in one common frame.
			if (ValleLia.Math.Line.GetCrossPointXY(line.StartPoint * fromPaper, line.EndPoint * fromPaper, p.Line.S * fromPaper, p.Line.E * fromPaper, ref crossPointTemp)) {
				// The crossing of the two carriers must lie within the line's own segment.
				if (ValleLia.Math.Line.IsOnLineXY(line.StartPoint * fromPaper, line.EndPoint * fromPaper, crossPointTemp)) {
					if (ValleLia.Math.Line.IsOnLineXY(p.Line.S * fromPaper, p.Line.E * fromPaper, crossPointTemp)) {
						// The crossing is mapped with toPaper before it is handed to DealWithLine,
						// which applies its own plane transform to the pick.
						Point crossPoint = crossPointTemp * toPaper;
						this.DealWithLine(crossPoint, p.Viewport, p.Layout.ID, dbEntity, true);
						GC.KeepAlive(this);
						return displayed;
					}
				}
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 4 divide line arrowed"
		//--------------------
		// method
		//--------------------
		private Boolean DivideLineArrowedOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			LineArrowed lineArrowed = dbEntity as LineArrowed;
			Point crossPointTemp = new Point();
			if (ValleLia.Math.Line.GetCrossPointXY(lineArrowed.StartPoint * fromPaper, lineArrowed.EndPoint * fromPaper, p.Line.S * fromPaper, p.Line.E * fromPaper, ref crossPointTemp)) {
				if (ValleLia.Math.Line.IsOnLineXY(lineArrowed.StartPoint * fromPaper, lineArrowed.EndPoint * fromPaper, crossPointTemp)) {
					if (ValleLia.Math.Line.IsOnLineXY(p.Line.S * fromPaper, p.Line.E * fromPaper, crossPointTemp)) {
						Point crossPoint = crossPointTemp * toPaper;
						// DealWithLine accepts the DbEntity and casts it to Line, which works for
						// LineArrowed as well.
						this.DealWithLine(crossPoint, p.Viewport, p.Layout.ID, dbEntity, true);
						GC.KeepAlive(this);
						return displayed;
					}
				}
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 5 divide xline"
		//--------------------
		// method
		//--------------------
		private Boolean DivideXlineOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Xline xline = dbEntity as Xline;
			Point crossPointTemp = new Point();
			// The second point StartPoint+Vector fixes the xline's direction for the crossing
			// test; its length is irrelevant.
			if (ValleLia.Math.Line.GetCrossPointXY(xline.StartPoint * fromPaper, (xline.StartPoint + xline.Vector) * fromPaper, p.Line.S * fromPaper, p.Line.E * fromPaper, ref crossPointTemp)) {
				// A one-way xline ignores crossings behind its start. A near-zero valvavan product is
				// kept so a crossing at the start itself still counts.
				if (!xline.IsBoth) {
					Point sp = xline.StartPoint * fromPaper;
					Point vector = crossPointTemp - sp;
					vector.Normalize();
					Point vector1 = xline.Vector * fromPaper;
					Double temp = Point.Valvavan(vector, vector1);
					if (temp < 0) {
						if (!Calc.IsNearZero(temp)) {
							GC.KeepAlive(this);
							return displayed;
						}
					}
				}
				// When the reference itself is a one-way xline, crossings behind its start are
				// rejected too, by the same sign test on its direction.
				Xline xlineEntity = p.Entity as Xline;
				if ((xlineEntity != null)&&(!xlineEntity.IsBoth)) {
					Point start = xlineEntity.StartPoint * fromPaper;
					Point vector = crossPointTemp - start;
					vector.Normalize();
					Point vector1 = xlineEntity.Vector * fromPaper;
					Double temp = Point.Valvavan(vector, vector1);
					if (temp < 0) {
						if (!Calc.IsNearZero(temp)) {
							GC.KeepAlive(this);
							return displayed;
						}
					}
				}
				// checkOnLine stays true for a missing reference entity, for references that are
				// neither Xline nor InterimLine, and for StartPoint-style interim references. It
				// becomes false for Xline references and for other interim styles, whose reference
				// segment is not treated as a bound.
				Boolean notXlineOrInterim = false;
				Boolean checkOnLine = true;
				if (p.Entity != null) {
					if (p.Entity.GetType() != typeof(Xline)) {
						if (p.Entity.GetType() != typeof(InterimLine)) {
							notXlineOrInterim = true;
						}
					}
					InterimLine interimLineEntity = p.Entity as InterimLine;
					if (((interimLineEntity == null)||(interimLineEntity.Style != InterimLine.StyleFlags.StartPoint))&&(!notXlineOrInterim)) {
						checkOnLine = false;
					}
				}
				// Bounded references must contain the crossing, or the xline is left whole.
				if (checkOnLine) {
					if (!ValleLia.Math.Line.IsOnLineXY(p.Line.S * fromPaper, p.Line.E * fromPaper, crossPointTemp)) {
						GC.KeepAlive(this);
						return displayed;
					}
				}
				// Mapped with toPaper before DealWithXline, which projects it again in its own
				// plane.
				Point crossPoint = crossPointTemp * toPaper;
				this.DealWithXline(crossPoint, p.Viewport, p.Layout.ID, dbEntity, true);
				GC.KeepAlive(this);
				return displayed;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 6 divide interiml line"
		//--------------------
		// method
		//--------------------
		private Boolean DivideInterimLineOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			InterimLine interimLine = dbEntity as InterimLine;
			Point crossPointTemp = new Point();
			// StartPoint+Vector is used for every style; for StartPoint style the bound check
			// comes right after.
			if (ValleLia.Math.Line.GetCrossPointXY(interimLine.StartPoint * fromPaper, (interimLine.StartPoint + interimLine.Vector) * fromPaper, p.Line.S * fromPaper, p.Line.E * fromPaper, ref crossPointTemp)) {
				// Only the StartPoint style has a finite extent that is checked here; vector
				// styles are left to DealWithInterimLine's t rules.
				if (interimLine.Style == InterimLine.StyleFlags.StartPoint) {
					if (!ValleLia.Math.Line.IsOnLineXY(interimLine.StartPoint * fromPaper, interimLine.EndPoint * fromPaper, crossPointTemp)) {
						GC.KeepAlive(this);
						return displayed;
					}
				}
				// A one-way xline reference rejects crossings behind its own start, as in the
				// xline helper.
				Xline xlineEntity = p.Entity as Xline;
				if ((xlineEntity != null)&&(!xlineEntity.IsBoth)) {
					Point start = xlineEntity.StartPoint * fromPaper;
					Point vector = crossPointTemp - start;
					vector.Normalize();
					Point vector1 = xlineEntity.Vector * fromPaper;
					Double temp = Point.Valvavan(vector, vector1);
					if (temp < 0) {
						if (!Calc.IsNearZero(temp)) {
							GC.KeepAlive(this);
							return displayed;
						}
					}
				}
				// Same rule for whether the reference segment must contain the crossing as in
				// DivideXlineOfEntityLine.
				Boolean notXlineOrInterim = false;
				Boolean checkOnLine = true;
				if (p.Entity != null) {
					if (p.Entity.GetType() != typeof(Xline)) {
						if (p.Entity.GetType() != typeof(InterimLine)) {
							notXlineOrInterim = true;
						}
					}
					InterimLine interimLineEntity = p.Entity as InterimLine;
					if (((interimLineEntity == null)||(interimLineEntity.Style != InterimLine.StyleFlags.StartPoint))&&(!notXlineOrInterim)) {
						checkOnLine = false;
					}
				}
				if (checkOnLine) {
					if (!ValleLia.Math.Line.IsOnLineXY(p.Line.S * fromPaper, p.Line.E * fromPaper, crossPointTemp)) {
						GC.KeepAlive(this);
						return displayed;
					}
				}
				Point crossPoint = crossPointTemp * toPaper;
				// DealWithInterimLine's result is OR-ed into displayed here.
				if (this.DealWithInterimLine(crossPoint, p.Viewport, p.Layout.ID, dbEntity, true)||displayed) displayed = true; else displayed = false;
				GC.KeepAlive(this);
				return displayed;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 7 divide circle"
		//--------------------
		// method
		//--------------------
		private Boolean DivideCircleOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Circle circle = dbEntity as Circle;
			
			ValleLia.Math.Circle circlePlane = new ValleLia.Math.Circle();
			circlePlane.Center = circle.CenterPoint;
			circlePlane.Vector = circle.Vector;
			circlePlane.Normal = circle.Normal;
			circlePlane.Radius = circle.Radius;
			// The circle is moved into the same frame as the reference line endpoints before the
			// intersection.
			circlePlane *= fromPaper;
			PointArray crossPoints = circlePlane.GetCrossPointXY(p.Line.S * fromPaper, p.Line.E * fromPaper);
			// A reference line that misses the circle leaves it unchanged.
			if (crossPoints.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			UInt32 newEntityID = 0;
			Point cP = crossPoints[0] * toPaper;
			//
			if (this.DealWithCircle(cP, p.Viewport, p.Layout.ID, dbEntity, true, ref newEntityID)||displayed) displayed = true; else displayed = false;
			//
			if ((newEntityID != 0)&&(crossPoints.Count != 1)) {
				// The circle was deleted and replaced, so the second split must target the new
				// arc, fetched by its ID.
				Arc arc = this.FindEntity(newEntityID) as Arc;
				Point cPoint = crossPoints[1] * toPaper;
				if (this.DealWithArc(cPoint, p.Viewport, p.Layout.ID, arc, true)||displayed) displayed = true; else displayed = false;
				GC.KeepAlive(this);
				return displayed;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 8 divide arc"
		//--------------------
		// method
		//--------------------
		private Boolean DivideArcOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Arc arc = dbEntity as Arc;
			ValleLia.Math.Arc arcPlane = new ValleLia.Math.Arc();
			arcPlane.Center = arc.CenterPoint;
			arcPlane.Vector = arc.Vector;
			arcPlane.Normal = arc.Normal;
			arcPlane.Radius = arc.Radius;
			arcPlane.StartAngle = arc.StartAngle;
			arcPlane.SweepAngle = arc.SweepAngle;
			arcPlane *= fromPaper;
			PointArray crossPoints = arcPlane.GetCrossPointXY(p.Line.S * fromPaper, p.Line.E * fromPaper);
			if (crossPoints.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			UInt32 newEntityID = 0;
			Point cP = crossPoints[0] * toPaper;
			//
			if (this.DealWithArc(cP, p.Viewport, p.Layout.ID, arc, true, ref newEntityID)||displayed) displayed = true; else displayed = false;
			//
			if ((newEntityID != 0)&&(crossPoints.Count != 1)) {
				Point secondPoint = crossPoints[1] * toPaper;
				// First attempt: the original arc, which now ends at the first crossing.
				if (this.DealWithArc(secondPoint, p.Viewport, p.Layout.ID, arc, true)||displayed) displayed = true; else displayed = false;
				//
				Arc endL = this.FindEntity(newEntityID) as Arc;
				Point cPoint = crossPoints[1] * toPaper;
				// Second attempt: the new arc, which runs from the first crossing to the old end.
				if (this.DealWithArc(cPoint, p.Viewport, p.Layout.ID, endL, true)||displayed) displayed = true; else displayed = false;
				GC.KeepAlive(this);
				return displayed;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 9 divide ellipse"
		//--------------------
		// method
		//--------------------
		private Boolean DivideEllipseOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Ellipse ellipse = dbEntity as Ellipse;
			//
			ValleLia.Math.Ellipse ellipsePlane = new ValleLia.Math.Ellipse();
			ellipsePlane.Center = ellipse.CenterPoint;
			ellipsePlane.XRadius = ellipse.RadiusX;
			ellipsePlane.YRadius = ellipse.RadiusY;
			ellipsePlane.Normal = ellipse.Normal;
			ellipsePlane.Vector = ellipse.Vector;
			ellipsePlane *= fromPaper;
			PointArray crossPoints = ellipsePlane.GetCrossPointXY(p.Line.S * fromPaper, p.Line.E * fromPaper);
			if (crossPoints.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			UInt32 newEntityID = 0;
			Point cP = crossPoints[0] * toPaper;
			//
			if (this.DealWithEllipse(cP, p.Viewport, p.Layout.ID, dbEntity, true, ref newEntityID)||displayed) displayed = true; else displayed = false;
			//
			if ((newEntityID != 0)&&(crossPoints.Count != 1)) {
				EllipseArc ellipseArc = this.FindEntity(newEntityID) as EllipseArc;
				Point cPoint = crossPoints[1] * toPaper;
				// DealWithEllipseArc decides, through its nearest-candidate rule, whether this
				// crossing lies inside the arc's span.
				if (this.DealWithEllipseArc(cPoint, p.Viewport, p.Layout.ID, ellipseArc, true)||displayed) displayed = true; else displayed = false;
				GC.KeepAlive(this);
				return displayed;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 10 divide ellipse arc"
		//--------------------
		// method
		//--------------------
		private Boolean DivideEllipseArcOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			EllipseArc ellipseArc = dbEntity as EllipseArc;
			//
			ValleLia.Math.EllipseArc ellipseArcPlane = new ValleLia.Math.EllipseArc();
			ellipseArcPlane.Center = ellipseArc.CenterPoint;
			ellipseArcPlane.XRadius = ellipseArc.RadiusX;
			ellipseArcPlane.YRadius = ellipseArc.RadiusY;
			ellipseArcPlane.StartAngle = ellipseArc.StartAngle;
			ellipseArcPlane.SweepAngle = ellipseArc.SweepAngle;
			ellipseArcPlane.Normal = ellipseArc.Normal;
			ellipseArcPlane.Vector = ellipseArc.Vector;
			ellipseArcPlane *= fromPaper;
			PointArray crossPoints = ellipseArcPlane.GetCrossPointXY(p.Line.S * fromPaper, p.Line.E * fromPaper);
			if (crossPoints.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			// Collects only crossings away from the arc's ends, mapped with toPaper for the
			// DealWith call.
			PointArray crossPoints1 = new PointArray();
			Int32 i = 0;
			while (i < crossPoints.Count) {
				Point sp = ellipseArc.StartPoint * toPaper;
				Point ep = ellipseArc.EndPoint * toPaper;
				// The 0.1 tolerance keeps crossings at or near an end from producing a sliver
				// piece.
				if ((!sp.IsNearXY(crossPoints[i], 0.1))&&(!ep.IsNearXY(crossPoints[i], 0.1))) {
					crossPoints1.Add(crossPoints[i] * toPaper);
				}
				++i;
			}
			if (crossPoints1.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			UInt32 newEntityID = 0;
			Point cPoint = crossPoints1[0];
			// The first remaining crossing divides the arc and reports the new piece's ID.
			this.DealWithEllipseArc(cPoint, p.Viewport, p.Layout.ID, dbEntity, true, ref newEntityID);
			//
			if ((newEntityID != 0)&&(crossPoints1.Count != 1)) {
				Point cPoint1 = crossPoints1[1];
				// Tried on the original, which now ends at the first crossing.
				this.DealWithEllipseArc(cPoint1, p.Viewport, p.Layout.ID, dbEntity, true);
				EllipseArc endL = this.FindEntity(newEntityID) as EllipseArc;
				Point cPoint2 = crossPoints1[1];
				// Tried again on the new piece, found by ID, in case the crossing lies on that
				// side.
				this.DealWithEllipseArc(cPoint2, p.Viewport, p.Layout.ID, endL, true);
				GC.KeepAlive(this);
				return displayed;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 11 divide rectangle"
		//--------------------
		// method
		//--------------------
		private Boolean DivideRectangleOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Rectangle rectangle = dbEntity as Rectangle;
			ValleLia.Math.Rectangle rectanglePlane = new ValleLia.Math.Rectangle();
			rectanglePlane.Center = rectangle.CenterPoint;
			rectanglePlane.Vector = rectangle.Vector;
			rectanglePlane.Normal = rectangle.Normal;
			rectanglePlane.Width = rectangle.Width;
			rectanglePlane.Height = rectangle.Height;
			rectanglePlane *= fromPaper;
			// The rectangle is rebuilt as a math rectangle from centre, vector, normal and size,
			// in the same frame as the reference endpoints.
			PointArray crossPoints = rectanglePlane.GetCrossPointOnProlongationSegmentXY(p.Line.S * fromPaper, p.Line.E * fromPaper);
			if (crossPoints.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			UInt32Collection newEntityIDs = new UInt32Collection();
			Point cPoint = crossPoints[0] * toPaper;
			// The first crossing explodes the rectangle, and the IDs of all replacement lines are
			// collected.
			this.DealWithRectangle(cPoint, p.Viewport, p.Layout.ID, dbEntity, true, newEntityIDs);
			//
			if ((newEntityIDs.Count != 0)&&(crossPoints.Count != 1)) {
				foreach (UInt32 entityID in newEntityIDs) {
					Line rectangleLine = this.FindEntity(entityID) as Line;
					Point onPoint = crossPoints[1];
					// Every new line is tested, so a crossing on a shared corner reaches both
					// adjacent lines. DealWithLine still refuses points at a line's ends.
					if (ValleLia.Math.Line.IsOnLineXY(rectangleLine.StartPoint * fromPaper, rectangleLine.EndPoint * fromPaper, onPoint)) {
						Point temp = crossPoints[1] * toPaper;
						if (this.DealWithLine(temp, p.Viewport, p.Layout.ID, rectangleLine, true)||displayed) displayed = true; else displayed = false;
						// The loop goes on to the remaining lines after a match.
						continue;
					}
				}
				GC.KeepAlive(this);
				return displayed;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 12 divide regular polygon"
		//--------------------
		// method
		//--------------------
		private Boolean DivideRegularPolygonOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			RegularPolygon regularPolygon = dbEntity as RegularPolygon;
			// Crossings are kept in side order, so the first and second entries come from the
			// earliest sides that were crossed.
			PointArray vertexes = new PointArray();
			Int32 i = 0;
			while (i < regularPolygon.Corners) {
				Int32 i1;
				if (i == (regularPolygon.Corners - 1)) {
					i1 = 0;
				} else {
					i1 = i + 1;
				}
				Point two = regularPolygon.get_PassPoint(i1);
				Point one = regularPolygon.get_PassPoint(i);
				ValleLia.Math.Line ln = new ValleLia.Math.Line(one, two);
				Point crossPointTemp = new Point();
				// Each side is tested on its own, and only crossings within the side are kept; the
				// reference line counts beyond its ends, as for rectangles and polylines.
				if (ValleLia.Math.Line.GetCrossPointXY(ln.S * fromPaper, ln.E * fromPaper, p.Line.S * fromPaper, p.Line.E * fromPaper, ref crossPointTemp)) {
					if (ValleLia.Math.Line.IsOnLineXY(ln.S * fromPaper, ln.E * fromPaper, crossPointTemp)) {
						vertexes.Add(crossPointTemp);
					}
				}
				++i;
			}
			if (vertexes.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			UInt32Collection newEntityIDs = new UInt32Collection();
			Point cPoint = vertexes[0] * toPaper;
			// The first crossing explodes the polygon, and the replacement line IDs are gathered.
			this.DealWithRegularPolygon(cPoint, p.Viewport, p.Layout.ID, regularPolygon, true, newEntityIDs);
			//
			if ((newEntityIDs.Count != 0)&&(vertexes.Count != 1)) {
				foreach (UInt32 entityID in newEntityIDs) {
					Line rectangleLine = this.FindEntity(entityID) as Line;
					Point onPoint = vertexes[1];
					if (ValleLia.Math.Line.IsOnLineXY(rectangleLine.StartPoint * fromPaper, rectangleLine.EndPoint * fromPaper, onPoint )) {
						Point temp = vertexes[1] * toPaper;
						if (this.DealWithLine(temp, p.Viewport, p.Layout.ID, rectangleLine, true)||displayed) displayed = true; else displayed = false;
						continue;
					}
				}
				GC.KeepAlive(this);
				return displayed;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 13 divide polyline"
		//--------------------
		// method
		//--------------------
		private Boolean DividePolylineOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Polyline polyline = dbEntity as Polyline;
			PointArray vertexes = new PointArray();
			Int32 i = 0;
			// Vertices are mapped into the common frame used for the reference line endpoints.
			while (i < polyline.Count) {
				vertexes.Add(polyline.Points[i] * fromPaper);
				++i;
			}
			// The closing segment takes part in the crossing search only when the polyline is
			// closed, with 0.001 passed as the tolerance.
			PointArray crossPoints = vertexes.GetCrossPointXY(polyline.Closed, p.Line.S * fromPaper, p.Line.E * fromPaper, 0.001, false);
			if (crossPoints.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			// RemoveNearPointXY is applied to the crossing list before any division.
			crossPoints.RemoveNearPointXY(polyline.Closed);
			// The work list starts with just the selected polyline.
			DbEntities entities = new DbEntities();
			entities.Add(dbEntity);
			i = 0;
			while (i < crossPoints.Count) {
				DbEntities entitiesTemp = new DbEntities();
				// Every piece is tried for each crossing.
				foreach (DbEntity entity in entities) {
					UInt32 newEntityID = 0;
					Point cP = crossPoints[i] * toPaper;
					if (this.DealWithPolyline(cP, p.Viewport, p.Layout.ID, entity, true, ref newEntityID)||displayed) displayed = true; else displayed = false;
					// A closed split returns the entity's own ID, which is already listed, so only
					// genuinely new pieces get added.
					DbEntity divdedEntity = this.FindEntity(newEntityID);
					if (divdedEntity != null) {
						if (!entities.Contains(divdedEntity.ID)) {
							entitiesTemp.Add(divdedEntity);
						}
					}
				}
				// New pieces are held apart until the foreach over entities finishes, so the
				// collection is not changed while it is being enumerated.
				entities.Add(entitiesTemp);
				++i;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
		#region "super methods 14 divide spline"
		//--------------------
		// method
		//--------------------
		private Boolean DivideSplineOfEntityLine(DbEntity dbEntity, SelectedLine p, Boolean displayed) {
			Matrix toPaper = new Matrix();
			if (p.Viewport != null) {
				toPaper = Matrix.ToPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				toPaper = Matrix.ToPlane(Point.ZVector, Point.XVector);
			}
			Matrix fromPaper = new Matrix();
			if (p.Viewport != null) {
				fromPaper = Matrix.FromPlane(p.Viewport.BasePlaneNormalOnPaper, p.Viewport.BasePlaneVectorOnPaper);
			} else {
				fromPaper = Matrix.FromPlane(Point.ZVector, Point.XVector);
			}
			Spline spline = dbEntity as Spline;
			PointArray vertexes = new PointArray();
			Int32 i = 0;
			while (i < spline.Count) {
				vertexes.Add(spline.Points[i] * fromPaper);
				++i;
			}
			// Crossings come from the spline's stored points taken as a polygon, not from the
			// evaluated curve.
			PointArray crossPoints = vertexes.GetCrossPointXY(spline.Closed, p.Line.S * fromPaper, p.Line.E * fromPaper, 0.001, false);
			if (crossPoints.Count == 0) {
				GC.KeepAlive(this);
				return displayed;
			}
			crossPoints.RemoveNearPointXY(spline.Closed);
			DbEntities entities = new DbEntities();
			entities.Add(dbEntity);
			i = 0;
			// Each crossing is offered to every spline piece collected so far; newly created
			// pieces are added after the inner loop.
			while (i < crossPoints.Count) {
				DbEntities entitiesTemp = new DbEntities();
				foreach (DbEntity entity in entities) {
					UInt32 newEntityID = 0;
					Point cP = crossPoints[i] * toPaper;
					if (this.DealWithSpline(cP, p.Viewport, p.Layout.ID, entity, true, ref newEntityID)||displayed) displayed = true; else displayed = false;
					DbEntity divdedEntity = this.FindEntity(newEntityID);
					if (divdedEntity != null) {
						if (!entities.Contains(divdedEntity.ID)) {
							entitiesTemp.Add(divdedEntity);
						}
					}
				}
				entities.Add(entitiesTemp);
				++i;
			}
			GC.KeepAlive(this);
			return displayed;
		}
		//--------------------
		#endregion
	}
}
