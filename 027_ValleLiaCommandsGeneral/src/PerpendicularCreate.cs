/*
 * Draws perpendicular lines against a line segment the user picks first. OnSelectChangedLine shows
 * the segment as rubber and moves on to point picking, and the panel's ProcessType chooses the
 * mode. In mode 0 each picked point gives a line from its foot on the segment to the point: it is
 * previewed in OnMovePoint and committed or undone in OnSelectChangedPoint. In mode 1 the user
 * picks a start point, then a distance along axisVector through selectVectorOnAxis.
 * lineCreateCount counts committed lines so OnBack can undo them one by one. OnEnter, OnBack and a
 * radio change all reset to segment picking.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
	public class PerpendicularCreate : Command
	{
		/// <summary>
		/// Holds the highlight of the chosen segment; filled in OnSelectChangedLine and cleared on
		/// every reset.
		/// </summary>
		private RubberOfPrimitive rubberItem;

		/// <summary>
		/// Holds the mode 0 perpendicular preview; it stays hidden until a segment is chosen.
		/// </summary>
		private RubberOfPrimitive rubberPerpendicularItem;

		/// <summary>
		/// The single primitive inside rubberPerpendicularItem, reshaped on each mouse move rather
		/// than recreated.
		/// </summary>
		private ValleLia.Primitives.Line rubberPerpendicular;

		private SelectPoint selectPoint;

		private SelectLine selectLine;

		private SelectVectorOnAxis selectVectorOnAxis;

		private PerpendicularCreatePanel panel;

		/// <summary>
		/// Mode 1 direction: the segment vector, projected onto the view plane and rotated 90
		/// degrees, set in OnSelectChangedLine.
		/// </summary>
		private Point axisVector;

		/// <summary>
		/// selectPoint.Count as of the last OnSelectChangedPoint, used to tell an added point from
		/// a removed one.
		/// </summary>
		private int prevSelectPointCount;

		/// <summary>
		/// Number of lines flushed since the last reset; mode 1 OnBack undoes one line per press
		/// while it is above zero.
		/// </summary>
		private int lineCreateCount;

		private const string LayerInitialKey = "図形\\2D図形\\";

		public PerpendicularCreate()
		{
		}

		/// <summary>
		/// Switching mode drops the pending entity and all selections and returns to segment
		/// picking. Lines already committed stay, but the counter is zeroed, so OnBack no longer
		/// undoes them one by one.
		/// </summary>
		private void OnRadioChanged(object sender, EventArgs e)
		{
			this.CancelUpdateEntities();
			this.lineCreateCount = 0;
			this.selectLine.Clear();
			this.selectPoint.Clear();
			this.rubberItem.Clear();
			this.rubberItem.Visible = false;
			this.rubberPerpendicularItem.Visible = false;
			this.prevSelectPointCount = 0;
			base.SelectItem = this.selectLine;
			base.Invalidate();
			base.OperationMessage = "線分を選択します";
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			ValleLia.Primitives.Line line;
			SelectPoint selectPoint;
			PerpendicularCreatePanel perpendicularCreatePanel;
			Color rubber;
			// A non-empty preselection only sets ObjectStart; the selection itself is cleared at
			// the end of this method.
			int count = (selectEntity.Count > 0 ? 1 : 0);
			this.ObjectStart = count != 0;
			base.AddLayerPanel(LayerPanelValueType.Circle, "図形\\2D図形\\");
			base.AddDesignPanel(DesignPanelValueType.Create, true, true, true, false, true);
			perpendicularCreatePanel = new PerpendicularCreatePanel();
			this.panel = perpendicularCreatePanel;
			base.AddPanel(perpendicularCreatePanel, 20);
			this.panel.RadioChanged += new EventHandler(this.OnRadioChanged);
			base.AddHeightPanel("Figure2D");
			selectPoint = new SelectPoint();
			this.selectPoint = selectPoint;
			this.selectPoint.CheckLayerAndBaseFloor = true;
			this.selectLine = new SelectLine();
			this.selectVectorOnAxis = new SelectVectorOnAxis();
			this.rubberItem = new RubberOfPrimitive();
			rubber = ValleLia.Application.SystemColors.Rubber;
			this.rubberItem.SetFixColor(rubber);
			base.AddRubberItem(this.rubberItem);
			this.rubberPerpendicularItem = new RubberOfPrimitive();
			rubber = ValleLia.Application.SystemColors.Rubber;
			this.rubberPerpendicularItem.SetFixColor(rubber);
			base.AddRubberItem(this.rubberPerpendicularItem);
			line = new ValleLia.Primitives.Line();
			this.rubberPerpendicular = line;
			this.rubberPerpendicularItem.Add(line);
			// Shown only once a segment is chosen in mode 0, so nothing is drawn before then.
			this.rubberPerpendicularItem.Visible = false;
			selectEntity.Clear();
			GC.KeepAlive(this);
			return true;
		}

		public override void OnStart()
		{
			base.OperationMessage = "線分を選択します";
			base.SelectItem = this.selectLine;
			base.SetLayerInitial("図形\\2D図形\\");
		}

		/// <summary>
		/// Enter at the segment stage ends the command; at any later stage it abandons the current
		/// segment and starts over.
		/// </summary>
		public override void OnEnter()
		{
			SelectLine selectItem = this.selectLine;
			if (base.SelectItem == selectItem)
			{
				base.CommandEnd();
				return;
			}
			else
			{
				this.CancelUpdateEntities();
				this.selectPoint.Clear();
				this.selectLine.Clear();
				this.lineCreateCount = 0;
				this.prevSelectPointCount = 0;
				this.rubberItem.Clear();
				this.rubberItem.Visible = false;
				this.rubberPerpendicularItem.Visible = false;
				base.SelectItem = this.selectLine;
				base.OperationMessage = "線分を選択します";
				return;
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Steps back one stage. At the segment stage it undoes the last flushed operation, or ends
		/// the command if there is none. In mode 0 at the point stage it returns to segment
		/// picking. In mode 1 it undoes committed lines first, then returns to segment picking.
		/// During distance picking it drops the pending line and asks for a new start point.
		/// </summary>
		public override void OnBack()
		{
			SelectVectorOnAxis selectVectorOnAxi;
			SelectPoint selectPoint;
			SelectLine selectLine = this.selectLine;
			if (base.SelectItem == selectLine)
			{
				if (base.FlushCount != 0)
				{
					base.Undo();
				}
				else
				{
					base.CommandEnd();
				}
				return;
			}
			else
			{
				selectPoint = this.selectPoint;
				if (base.SelectItem == selectPoint)
				{
					if (this.panel.ProcessType == 0)
					{
						this.CancelUpdateEntities();
						this.selectPoint.Clear();
						this.selectLine.Clear();
						this.lineCreateCount = 0;
						this.prevSelectPointCount = 0;
						this.rubberItem.Clear();
						this.rubberItem.Visible = false;
						this.rubberPerpendicularItem.Visible = false;
						base.SelectItem = this.selectLine;
						base.OperationMessage = "線分を選択します";
					}
					else if (this.panel.ProcessType == 1)
					{
						if (this.lineCreateCount != 0)
						{
							base.Undo();
							this.lineCreateCount = this.lineCreateCount - 1;
						}
						else
						{
							this.selectPoint.Clear();
							this.selectLine.Clear();
							this.lineCreateCount = 0;
							this.prevSelectPointCount = 0;
							this.rubberItem.Clear();
							this.rubberItem.Visible = false;
							base.SelectItem = this.selectLine;
							base.OperationMessage = "線分を選択します";
						}
					}
					return;
				}
				else
				{
					selectVectorOnAxi = this.selectVectorOnAxis;
					if (base.SelectItem == selectVectorOnAxi)
					{
						this.CancelUpdateEntities();
						this.selectPoint.Clear();
						this.prevSelectPointCount = 0;
						base.SelectItem = this.selectPoint;
						base.OperationMessage = "垂線の始点を指定します";
						return;
					}
					else
					{
						return;
					}
				}
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The context form gets its own panel, initialised from the command's panel, plus a height
		/// panel.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			PerpendicularCreatePanel perpendicularCreatePanel;
			ContextPanel contextPanel = new ContextPanel();
			perpendicularCreatePanel = new PerpendicularCreatePanel();
			perpendicularCreatePanel.InitContextPanel(this.panel);
			contextPanel.AddControl(perpendicularCreatePanel);
			base.AddHeightPanelToContextPanel(contextPanel);
			contextForm.Panel = contextPanel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Mode 0 preview. Both the segment and the cursor are projected onto a plane with the
		/// viewport's normal, or Z with no viewport. The pending line runs from the cursor's
		/// projection on the segment's line to the cursor. For example, with the segment from (0,0)
		/// to (10,0) and the cursor at (3,4) in plan, it runs from (3,0) to (3,4). The entity stays
		/// pending until OnSelectChangedPoint flushes it.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			this.CancelUpdateEntities();
			if (this.panel.ProcessType == 0)
			{
				ValleLia.Entities.General.Line line;
				Viewport viewport;
				Layout layout;
				Viewport viewport1;
				string baseFloor;
				Point point4;
				Point point5;
				ValleLia.Math.Line line2 = default(ValleLia.Math.Line);
				Plane plane = default(Plane);
				viewport = tempItem.Viewport;
				if (viewport != null)
				{
					plane.Normal = viewport.Normal;
					line2.S = plane.Project(this.selectLine[0].Line.S);
					line2.E = plane.Project(this.selectLine[0].Line.E);
				}
				else
				{
					plane.Normal = Point.ZVector;
					line2.S = this.selectLine[0].Line.S;
					line2.E = this.selectLine[0].Line.E;
				}
				point4 = plane.Project(tempItem.Point);
				point5 = line2.Project(point4);
				line = (ValleLia.Entities.General.Line)base.CreateEntity(typeof(ValleLia.Entities.General.Line));
				baseFloor = tempItem.BaseFloor;
				viewport1 = tempItem.Viewport;
				layout = tempItem.Layout;
				line.SetCommonMode(layout, viewport1, base.DesignPanel.ModelMode, baseFloor);
				line.StartPoint = point5;
				line.EndPoint = point4;
				line.LayerID = base.GetLayerID();
				line.PenColor = base.DesignPanel.Color;
				line.PenWidth = base.DesignPanel.Width;
				line.PenPattern = base.DesignPanel.Pattern;
				viewport = tempItem.Viewport;
				// The picked Z becomes the line's height only when the viewport revises height and
				// a base floor is given.
				if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(tempItem.BaseFloor))
				{
					line.HeightFromZero = tempItem.Point.Z;
				}
				this.rubberPerpendicular.PenColor = 7;
				this.rubberPerpendicular.PenPattern = 1;
				this.rubberPerpendicular.PenWidth = 1;
				// The rubber preview is kept in paper coordinates when the segment came from a
				// viewport, matching the highlight built in OnSelectChangedLine.
				if (this.selectLine[0].Viewport != null)
				{
					this.rubberPerpendicular.Shape.S = this.selectLine[0].Viewport.PointToPaper(point5);
					this.rubberPerpendicular.Shape.E = this.selectLine[0].Viewport.PointToPaper(point4);
				}
				else
				{
					this.rubberPerpendicular.Shape.S = point5;
					this.rubberPerpendicular.Shape.E = point4;
				}
			}
		}

		/// <summary>
		/// In mode 0, a rise in the point count commits the line previewed in OnMovePoint.
		/// Otherwise the pending line is cancelled and the last commit undone. In mode 1 the first
		/// point becomes the axis origin, and the command moves on to distance picking.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			Point point;
			if (this.panel.ProcessType == 0)
			{
				int selectPointCount = this.prevSelectPointCount;
				if (this.selectPoint.Count <= selectPointCount)
				{
					this.CancelUpdateEntities();
					base.Undo();
					this.lineCreateCount = this.lineCreateCount - 1;
				}
				else
				{
					this.FlushUpdateEntities();
					this.lineCreateCount = this.lineCreateCount + 1;
				}
			}
			else if (this.panel.ProcessType == 1 && this.selectPoint.Count == 1)
			{
				point = this.selectPoint[0].Point;
				this.selectVectorOnAxis.SetAxis(base.DrawingMode, point, this.axisVector);
				base.SelectItem = this.selectVectorOnAxis;
				base.OperationMessage = "垂線の終点を指定します";
			}
			// Must be stored after the comparison above so the next call compares against this
			// count.
			this.prevSelectPointCount = this.selectPoint.Count;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Mode 1 preview: the end is start + axisVector * Value. For example, a start of (2,3,0),
		/// axisVector (0,1,0) and Value 5 give an end of (2,8,0). The line takes its layout,
		/// viewport and floor from the start point and stays pending until OnSelectVectorOnAxis or
		/// OnLeaveVectorOnAxis.
		/// </summary>
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			string baseFloor;
			Point value;
			Point point;
			Point point1;
			Layout layout;
			Viewport viewport;
			ValleLia.Entities.General.Line line;
			this.CancelUpdateEntities();
			point = this.selectPoint[0].Point;
			value = this.axisVector;
			value = value * tempItem.Value;
			point1 = point + value;
			line = (ValleLia.Entities.General.Line)base.CreateEntity(typeof(ValleLia.Entities.General.Line));
			baseFloor = this.selectPoint[0].BaseFloor;
			viewport = this.selectPoint[0].Viewport;
			layout = this.selectPoint[0].Layout;
			line.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);
			line.StartPoint = point;
			line.EndPoint = point1;
			line.LayerID = base.GetLayerID();
			line.PenColor = base.DesignPanel.Color;
			line.PenWidth = base.DesignPanel.Width;
			line.PenPattern = base.DesignPanel.Pattern;
			if (this.selectPoint[0].Viewport != null && this.selectPoint[0].Viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(this.selectPoint[0].BaseFloor))
			{
				line.HeightFromZero = this.selectPoint[0].Point.Z;
			}
			GC.KeepAlive(this);
		}

		public override void OnLeaveVectorOnAxis()
		{
			this.CancelUpdateEntities();
		}

		/// <summary>
		/// Commits the pending line and clears the points, so another perpendicular can start on
		/// the same segment without picking it again.
		/// </summary>
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
		{
			this.FlushUpdateEntities();
			this.lineCreateCount = this.lineCreateCount + 1;
			this.selectPoint.Clear();
			base.SelectItem = this.selectPoint;
			base.OperationMessage = "垂線の始点を指定します";
		}

		/// <summary>
		/// Runs once a segment is picked; an empty selection is ignored. It adds the segment's
		/// highlight and hands the segment direction to selectPoint, then prepares the stage for
		/// the current mode.
		/// </summary>
		public override void OnSelectChangedLine()
		{
			Point layoutVector;
			Plane plane;
			ValleLia.Math.Line value;
			Point point;
			Layout layout;
			Layout layout1;
			Point point2;
			ValleLia.Math.Line line;
			ValleLia.Math.Line line1;
			ValleLia.Math.Line line5;
			ValleLia.Math.Line line6;
			Point normal;
			Point point3;
			Point point4;
			Point point5;
			ValleLia.Math.Line line7;
			ValleLia.Math.Line line8;
			ValleLia.Math.Line line9;
			ValleLia.Math.Line line10;
			if (this.selectLine.Count <= 0)
			{
				return;
			}
			ValleLia.Primitives.Line line11 = new ValleLia.Primitives.Line();
			line11.PenColor = 7;
			line11.PenPattern = 1;
			line11.PenWidth = 1;
			// Segments picked in a viewport are converted to paper coordinates for the rubber;
			// otherwise model coordinates are used as is.
			if (this.selectLine[0].Viewport != null)
			{
				line5 = this.selectLine[0].Line;
				point2 = line5.S;
				point2 = this.selectLine[0].Viewport.PointToPaper(point2);
				line11.Shape.S = point2;
				line7 = this.selectLine[0].Line;
				point2 = line7.E;
				point2 = this.selectLine[0].Viewport.PointToPaper(point2);
				line11.Shape.E = point2;
			}
			else
			{
				line6 = this.selectLine[0].Line;
				line11.Shape.S = line6.S;
				line8 = this.selectLine[0].Line;
				line11.Shape.E = line8.E;
			}
			this.rubberItem.Add(line11);
			layout1 = this.selectLine[0].Layout;
			this.rubberItem.LayoutID = layout1.ID;
			this.rubberItem.Visible = true;
			line9 = this.selectLine[0].Line;
			layoutVector = line9.Vector;
			// For viewport segments, the direction is converted to paper and back to model before
			// being passed as the base vector.
			if (this.selectLine[0].Viewport != null)
			{
				layoutVector = this.selectLine[0].Viewport.VectorToPaper(layoutVector);
				layoutVector = this.selectLine[0].Viewport.VectorToModel(layoutVector);
			}
			this.selectPoint.SetBaseVector(layoutVector);
			if (this.panel.ProcessType == 0)
			{
				this.SelectItem = this.selectPoint;
				layout = this.selectLine[0].Layout;
				this.rubberPerpendicularItem.LayoutID = layout.ID;
				this.rubberPerpendicularItem.Visible = true;
				base.OperationMessage = "垂線の終点を指定します";
				return;
			}
			else
			{
				value = default(ValleLia.Math.Line);
				plane = default(Plane);
				if (this.selectLine[0].Viewport != null)
				{
					normal = this.selectLine[0].Viewport.Normal;
					plane.Normal = normal;
					line10 = this.selectLine[0].Line;
					point4 = plane.Project(line10.S);
					value.S = point4;
					line10 = this.selectLine[0].Line;
					point5 = plane.Project(line10.E);
					value.E = point5;
				}
				else
				{
					point3 = Point.ZVector;
					plane.Normal = point3;
					line1 = this.selectLine[0].Line;
					value.S = line1.S;
					line = this.selectLine[0].Line;
					value.E = line.E;
				}
				point = value.Vector;
				this.axisVector = point;
				// The rotation is about the view normal, so for a segment along X in plan the axis
				// lies along Y.
				this.axisVector.RotateV(plane.Normal, 90);
				this.SelectItem = this.selectPoint;
				base.OperationMessage = "垂線の始点を指定します";
				return;
			}
		}
	}
}
