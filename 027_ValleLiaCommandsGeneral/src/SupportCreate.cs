/*
 * Places a plate or a bracket entity at a point the user picks, with a live preview while the
 * cursor moves. OnInitialize builds the layer, design, button and height panels. OnStart and
 * ShowDialog then open a modal part dialog. When the dialog returns, SelectCommand binds the three
 * delegates to either the plate handlers or the bracket handlers. From then on, OnMovePoint and
 * OnSelectChangedPoint go through those delegates to rebuild the preview held in `entity`, and
 * then to validate it and flush it or cancel it. Context-menu controls copy height and rotation
 * back into the panel and dialog, then replay OnMovePoint so the preview follows.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Layout = ValleLia.Drawing.Layout;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	public class SupportCreate : Command
	{
		/// <summary>
		/// Part id taken from the fourth command argument when there is one. SelectCommand updates
		/// it, and every reopening of the dialog passes it back in.
		/// </summary>
		private string nowCommandId;

		private SupportCreateDialog dialog;

		private Command[] cmdClassArray;

		private int cmdClassActiveIndex;

		private MoveArg argMove;

		private RotateArg argRotate;

		/// <summary>
		/// These three delegates are assigned only in SelectCommand, always together, so each point
		/// hook dispatches to one consistent family of handlers.
		/// </summary>
		private SupportCreate.delegateOnStart onStart;

		private SupportCreate.delegateOnMovePoint onMovePoint;

		private SupportCreate.delegateOnSelectChangedPoint onSelectChangedPoint;

		/// <summary>
		/// Figure panel that the dialog indexer returns for the current part id. It is cast to
		/// PlateCreatePanel, BracketCreatePanel or ICommandFigurePanel where it is used.
		/// </summary>
		private ICommandChildPanel panel;

		/// <summary>
		/// Preview entity, rebuilt in place on each move. It is set to null only after
		/// CancelUpdateEntities, after FlushUpdateEntities, or after Undo in OnBack.
		/// </summary>
		private CommonEntity entity;

		private SelectPoint selectPoint;

		/// <summary>
		/// Copy of the last hovered point. It supplies the trackers' layout and viewport and is
		/// replayed through OnMovePoint when height or rotation changes.
		/// </summary>
		private SelectedPoint tempSelectedPoint;

		/// <summary>
		/// FlushCount recorded each time the dialog opens. OnBack compares against it to decide
		/// between undoing and reopening the dialog.
		/// </summary>
		private int retFlushCount;

		private SpotPartsHeightPanel heightPanel;

		private SupportCreatePanel selectPanel;

		/// <summary>
		/// Both context controls are rebuilt every time the context form is shown. Their events
		/// copy values back into heightPanel and the dialog.
		/// </summary>
		private SpotPartsHeightPanel contextControlHeight;

		private SpotPartsRotateControlAxis contextControlRotate;

		/// <summary>
		/// Set when the dialog returns Retry and the measure command is launched. OnRestart clears
		/// it and reopens the dialog once.
		/// </summary>
		private bool retryShowDlg;

		public Entity Entity
		{
			get
			{
				return this.entity;
			}
		}

		public Matrix RotateMatrix
		{
			set
			{
				this.dialog.RotateMatrix = value;
			}
		}

		public delegate void delegateOnStart();

		public delegate void delegateOnMovePoint(SelectedPoint tempItem);

		public delegate void delegateOnSelectChangedPoint();

		/// <summary>
		/// Finds the clicked tracker's cursor name in the base point names and stores its index as
		/// ArrBasePosition; clicking the second name stores 1. Clearing the trackers and restoring
		/// selectPoint leaves base-point mode.
		/// </summary>
		protected void OnTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			string[] basePointNames = this.dialog.GetBasePointNames();
			for (int i = 0; i < basePointNames.Length; i++)
			{
				string text = basePointNames[i];
				if (text == tracker.CursorName)
				{
					ICommandFigurePanel commandFigurePanel = this.panel as ICommandFigurePanel;
					if (commandFigurePanel != null)
					{
						commandFigurePanel.ArrBasePosition = i;
					}
					break;
				}
			}
			base.ClearTracker();
			base.SelectItem = this.selectPoint;
		}

		/// <summary>
		/// Builds one tracker per base point name, placed at the point parsed from the preview
		/// entity's parameter of that name. Setting SelectItem to null marks base-point mode, which
		/// OnBack and OnShowDialog undo by restoring selectPoint.
		/// </summary>
		protected void OnBasePointChanged(object sender, EventArgs e)
		{
			Trackers trackers = new Trackers();
			string[] basePointNames = this.dialog.GetBasePointNames();
			// Reused as the ref buffer for every GetParameter call in the loop.
			string s = null;
			for (int i = 0; i < basePointNames.Length; i++)
			{
				Tracker tracker = new Tracker();
				SelectedPoint selectedPoint = this.tempSelectedPoint;
				// Uses the hovered point's layout when it has one, otherwise the current layout.
				Layout layout = selectedPoint != null ? selectedPoint.Layout : null;
				if (layout != null)
				{
					tracker.LayoutID = layout.ID;
				}
				else
				{
					tracker.LayoutID = base.CurrentLayout.LayoutID;
				}
				tracker.Clicked += new TrackerEventHandler(this.OnTrackerClicked);
				tracker.ClientColorNo = SystemColorNo.Selected;
				tracker.Viewport = this.tempSelectedPoint.Viewport;
				tracker.CursorName = basePointNames[i];
				this.entity.GetParameter(basePointNames[i], ref s);
				Point point = Point.Parse(s);
				tracker.Point = point;
				trackers.Add(tracker);
			}
			base.SelectItem = null;
			base.ClearTracker();
			base.AddTrackers(trackers);
			base.Invalidate();
		}

		/// <summary>
		/// Index 0 selects the first base point name again.
		/// </summary>
		protected void OnBasePointReset(object sender, EventArgs e)
		{
			ICommandFigurePanel commandFigurePanel = this.panel as ICommandFigurePanel;
			if (commandFigurePanel != null)
			{
				commandFigurePanel.ArrBasePosition = 0;
			}
		}

		protected void OnShowDialog(object @object, EventArgs args)
		{
			// A null SelectItem means base-point trackers are showing; they are cleared before the
			// dialog opens.
			if (base.SelectItem == null)
			{
				base.ClearTracker();
				base.SelectItem = this.selectPoint;
			}
			this.ShowDialog(this.nowCommandId);
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Starts with an empty selection, no preview and no hovered point, whatever state
			// existed before.
			selectEntity.Clear();
			base.AddLayerPanel(LayerPanelValueType.Pipes, "鋼材");
			base.AddDesignPanel(DesignPanelValueType.ExceptAll);
			this.selectPanel = new SupportCreatePanel();
			this.selectPanel.ButtonOpenClick += new EventHandler(this.OnShowDialog);
			base.AddPanel(this.selectPanel, 20);
			this.heightPanel = new SpotPartsHeightPanel(3, base.FloorHeightSetting, base.Settings);
			this.heightPanel.UpdateKey = "Support";
			base.AddPanel(this.heightPanel, 20);
			this.selectPoint = new SelectPoint();
			this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.WorldPoint;
			this.tempSelectedPoint = null;
			this.entity = null;
			// The part id is optional: with fewer than four command words the dialog opens with no
			// preselected part.
			if (cmd.Length >= 4)
			{
				this.nowCommandId = cmd[3];
			}
			else
			{
				this.nowCommandId = null;
			}
			this.argRotate = new RotateArg();
			this.argMove = new MoveArg();
			return true;
		}

		public override void OnStart()
		{
			base.SelectItem = this.selectPoint;
			this.ShowDialog(this.nowCommandId);
		}

		public override void OnEnd()
		{
			this.selectPoint.Clear();
		}

		public override void OnModeChanged()
		{
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			if (this.entity != null)
			{
				base.CancelUpdateEntities();
				this.entity = null;
				base.Invalidate();
			}
		}

		/// <summary>
		/// Always offers the part-change button. The height copy is added only while a selection
		/// mode is active. Rotation and the base-point buttons are added only when the dialog
		/// allows rotation, a preview exists and the hovered point has a viewport.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();
			contextPanel.AddButton("Change of parts", new EventHandler(this.OnShowDialog));
			if (base.SelectItem != null)
			{
				this.contextControlHeight = new SpotPartsHeightPanel(3, base.FloorHeightSetting, base.Settings);
				this.contextControlHeight.UpdateKey = "Figure3D";
				this.contextControlHeight.FloorHeight = this.heightPanel.FloorHeight;
				this.contextControlHeight.FloorName = this.heightPanel.FloorName;
				this.contextControlHeight.IsAutoHeight = this.heightPanel.IsAutoHeight;
				this.contextControlHeight.AlignmentHeight = this.heightPanel.AlignmentHeight;
				// The copy's height is the tallest child of the main height panel; for children of
				// 24 and 30 it becomes 30.
				int maxHeight = 0;
				foreach (Control control in this.heightPanel.Controls)
				{
					if (maxHeight < control.Height)
					{
						maxHeight = control.Height;
					}
				}
				this.contextControlHeight.Height = maxHeight;
				double[] heightHistory = this.heightPanel.GetHeightHistory();
				for (int i = 0; i < heightHistory.Length; i++)
				{
					double height = heightHistory[i];
					this.contextControlHeight.AddHeightHistory(height);
				}
				this.contextControlHeight.PanelChanged += new EventHandler(this.HeightPanelChanged);
				contextPanel.AddControl(this.contextControlHeight);
				if (this.dialog.EnableRotate && this.entity != null)
				{
					SelectedPoint selectedPoint = this.tempSelectedPoint;
					if (selectedPoint != null && selectedPoint.Viewport != null)
					{
						this.contextControlRotate = new SpotPartsRotateControlAxis(false, false, true);
						Matrix matrix = this.dialog.RotateMatrix;
						Point normal = this.tempSelectedPoint.Viewport.Normal;
						Point vector = this.tempSelectedPoint.Viewport.Vector;
						this.contextControlRotate.SetMatrix(vector, normal, matrix);
						this.contextControlRotate.ButtonClickEvent += new EventHandler(this.RotatePanelChanged);
						contextPanel.AddControl(this.contextControlRotate);
						contextPanel.AddButton("Change of the base point", new EventHandler(this.OnBasePointChanged));
						contextPanel.AddButton("Reset of the base point", new EventHandler(this.OnBasePointReset));
					}
				}
			}
			contextForm.Panel = contextPanel;
		}

		public override void OnEnter()
		{
			SelectPoint selectPoint = this.selectPoint;
			// Enter finishes the command only while picking with no point taken yet. OnEnterStatus
			// enables the key under the same test.
			if (base.SelectItem == selectPoint && selectPoint.Count == 0)
			{
				base.CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
			SelectPoint selectPoint = this.selectPoint;
			if (base.SelectItem == selectPoint && selectPoint.Count == 0)
			{
				status.Enabled = true;
			}
		}

		/// <summary>
		/// Back works in stages. First it leaves base-point mode. Then, if FlushCount is past the
		/// value recorded when the dialog opened (recorded 5, now 6), it undoes and drops the
		/// preview. Otherwise (still 5) it reopens the dialog.
		/// </summary>
		public override void OnBack()
		{
			if (base.SelectItem == null)
			{
				base.ClearTracker();
				base.SelectItem = this.selectPoint;
				return;
			}
			if (base.FlushCount > this.retFlushCount)
			{
				base.Undo();
				this.entity = null;
				return;
			}
			this.ShowDialog(this.nowCommandId);
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// Copies the hovered point before anything else, so HeightPanelChanged and
		/// RotatePanelChanged can replay it later.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			SelectedPoint selectedPoint = new SelectedPoint();
			this.tempSelectedPoint = selectedPoint;
			selectedPoint.Copy(tempItem);
			// The tooltip shows the manual floor only in plan views. A height of 300 gives
			// FloorName followed by "+300", while -50 relies on ToString's own minus sign.
			if (tempItem.Viewport != null && tempItem.Viewport.Normal.IsParallel(Point.ZVector) && !this.heightPanel.IsAutoHeight)
			{
				double floorHeight = this.heightPanel.FloorHeight;
				string str;
				if (this.heightPanel.FloorHeight >= 0.0)
				{
					str = "+";
				}
				else
				{
					str = "";
				}
				this.selectPoint.ToolTipText = this.heightPanel.FloorName + str + floorHeight.ToString();
			}
			else
			{
				this.selectPoint.ToolTipText = "";
			}
			// The layer check is disabled only around the preview build, and only before any point
			// is picked.
			if (this.selectPoint.Count == 0)
			{
				base.DisabledCheckLayer = true;
			}
			// Throws if no dialog has returned OK or Retry yet, since the delegate is still
			// unassigned.
			this.onMovePoint(tempItem);
			if (this.selectPoint.Count == 0)
			{
				base.DisabledCheckLayer = false;
			}
		}

		public override void OnLeavePoint()
		{
			if (this.entity != null)
			{
				base.CancelUpdateEntities();
				this.entity = null;
				base.Invalidate();
			}
		}

		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			// Validates against the current floor when auto height is on, otherwise against the
			// panel's floor. Any nonzero result rejects the pick and discards the preview.
			int result = this.heightPanel.IsAutoHeight ? base.CheckLayerIDAndFloor(base.FloorHeightSetting.CurrentFloorName) : base.CheckLayerIDAndFloor(this.heightPanel.FloorName);
			if (result != 0)
			{
				base.CancelUpdateEntities();
				return false;
			}
			return true;
		}

		public override void OnSelectChangedPoint()
		{
			this.onSelectChangedPoint();
			SpotPartsHeightPanel spotPartsHeightPanel = this.heightPanel;
			if (spotPartsHeightPanel != null)
			{
				// Records the height used for this pick in the panel's history after the handler
				// has run.
				spotPartsHeightPanel.AddHeightHistory();
			}
		}

		public override void OnRestart()
		{
			if (this.retryShowDlg)
			{
				this.retryShowDlg = false;
				this.ShowDialog(this.nowCommandId);
			}
		}

		/// <summary>
		/// Discards any preview, resets picking and records FlushCount. The dialog is created once
		/// and reused after that. OK binds the handlers and starts picking. Retry binds them and
		/// hands over to the measure command. Any other result ends the command.
		/// </summary>
		public void ShowDialog(string cmdId)
		{
			if (this.entity != null)
			{
				base.CancelUpdateEntities();
				this.entity = null;
			}
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			this.retFlushCount = base.FlushCount;
			if (this.dialog == null)
			{
				this.dialog = new SupportCreateDialog(this, cmdId);
			}
			if (cmdId != null)
			{
				this.dialog.CommandID = cmdId;
			}
			Size size = default(Size);
			size.Width = Parameters.GetInt32("Cmd.General.SupportCreate.DialogWidth", this.dialog.Size.Width);
			size.Height = Parameters.GetInt32("Cmd.General.SupportCreate.DialogHeight", this.dialog.Size.Height);
			// Stored sizes under 5 fall back to the dialog's own size; a stored width of 0 keeps
			// the current width.
			if (size.Width < 5)
			{
				size.Width = this.dialog.Size.Width;
			}
			if (size.Height < 5)
			{
				size.Height = this.dialog.Size.Height;
			}
			this.dialog.Size = size;
			this.dialog.PreviewDirection = Parameters.GetInt32("Cmd.General.SupportCreate.PreviewDirection", 1);
			this.dialog.PreviewHidden = Parameters.GetBoolean("Cmd.General.SupportCreate.PreviewHidden", true);
			DialogResult result = ModalDialog.Show(this.dialog);
			if (result == DialogResult.OK)
			{
				this.SelectCommand(this.dialog.CommandID, this.dialog.CommandTitle);
				this.onStart();
				base.Invalidate();
			}
			else if (result == DialogResult.Retry)
			{
				this.SelectCommand(this.dialog.CommandID, this.dialog.CommandTitle);
				this.retryShowDlg = true;
				Application.MainForm.OnCommand("Cmd.Drawing.Measure");
			}
			else
			{
				base.CommandEnd();
			}
			// Size and preview settings are saved whatever the dialog result was.
			Parameters.set_Int32("Cmd.General.SupportCreate.DialogWidth", this.dialog.Size.Width);
			Parameters.set_Int32("Cmd.General.SupportCreate.DialogHeight", this.dialog.Size.Height);
			Parameters.set_Int32("Cmd.General.SupportCreate.PreviewDirection", this.dialog.PreviewDirection);
			Parameters.set_Boolean("Cmd.General.SupportCreate.PreviewHidden", this.dialog.PreviewHidden);
		}

		/// <summary>
		/// Three plate ids and four bracket ids choose a handler family. Any other id leaves the
		/// delegates as they were.
		/// </summary>
		public void SelectCommand(string cmdId, string cmdTitle)
		{
			if (cmdId == "GussetPlate" || cmdId == "RibRectanglePlate" || cmdId == "RibTrianglePlate")
			{
				this.onStart = new SupportCreate.delegateOnStart(this.OnStartPlate);
				this.onMovePoint = new SupportCreate.delegateOnMovePoint(this.OnMovePointPlate);
				this.onSelectChangedPoint = new SupportCreate.delegateOnSelectChangedPoint(this.OnSelectChangedPointPlate);
			}
			else
			{
				if (cmdId == "WallHorizonBracket" || cmdId == "WallVerticalBracket" || cmdId == "Counter" || cmdId == "HandingHardware")
				{
					this.onStart = new SupportCreate.delegateOnStart(this.OnStartBracket);
					this.onMovePoint = new SupportCreate.delegateOnMovePoint(this.OnMovePointBracket);
					this.onSelectChangedPoint = new SupportCreate.delegateOnSelectChangedPoint(this.OnSelectChangedPointBracket);
				}
			}
			this.panel = this.dialog[cmdId];
			if (cmdTitle != null)
			{
				// The image key is built from the id, so "GussetPlate" gives
				// "Cmd.General.SupportCreate.GussetPlate".
				this.selectPanel.ButtonImageKey = "Cmd.General.SupportCreate." + cmdId;
				this.selectPanel.MsgText = cmdTitle;
			}
			this.nowCommandId = cmdId;
		}

		/// <summary>
		/// Copies the context copy's values back into the main panel. It replays the last move only
		/// while a preview exists, so the preview picks up the new height.
		/// </summary>
		public void HeightPanelChanged(object @object, EventArgs args)
		{
			this.heightPanel.FloorHeight = this.contextControlHeight.FloorHeight;
			this.heightPanel.FloorName = this.contextControlHeight.FloorName;
			this.heightPanel.IsAutoHeight = this.contextControlHeight.IsAutoHeight;
			this.heightPanel.AlignmentHeight = this.contextControlHeight.AlignmentHeight;
			if (this.entity != null)
			{
				this.OnMovePoint(this.tempSelectedPoint);
			}
			base.Invalidate();
		}

		/// <summary>
		/// Stores the context control's plane matrix in the dialog, then replays the last move so
		/// the rotation shows at once.
		/// </summary>
		public void RotatePanelChanged(object @object, EventArgs args)
		{
			if (this.entity != null)
			{
				Matrix planeMatrix = this.contextControlRotate.PlaneMatrix;
				this.dialog.RotateMatrix = planeMatrix;
				this.OnMovePoint(this.tempSelectedPoint);
				base.Invalidate();
			}
		}

		public void OnStartPlate()
		{
			base.OperationMessage = "Specify position to locate plate";
			this.selectPoint.PointOnWorldMode = true;
		}

		public void OnMovePointPlate(SelectedPoint tempItem)
		{
			this.CreatePlate(tempItem);
			base.Invalidate();
		}

		/// <summary>
		/// With a picked point, it rebuilds the plate there and checks its parameters. A valid
		/// plate is flushed; otherwise the errors are shown and the plate is cancelled. Either way
		/// the preview and selection are reset for the next pick. An emptied selection only
		/// discards the preview.
		/// </summary>
		public void OnSelectChangedPointPlate()
		{
			if (this.selectPoint.Count >= 1)
			{
				this.CreatePlate(this.selectPoint[0]);
				StringCollection stringCollection = new StringCollection();
				if (this.entity.CheckParameters(stringCollection))
				{
					base.FlushUpdateEntities();
				}
				else
				{
					ValleLia.Application.Message.Error(stringCollection);
					base.CancelUpdateEntities();
				}
				base.Invalidate();
				this.entity = null;
				this.selectPoint.Clear();
				return;
			}
			if (this.entity != null)
			{
				base.CancelUpdateEntities();
				this.entity = null;
				base.Invalidate();
			}
		}

		/// <summary>
		/// Reuses the preview when it is already a Plate, so moves update one entity instead of
		/// creating another. It copies pen and paint from the design panel and sizes from the plate
		/// panel, then rotates the plate by the dialog matrix about the picked point.
		/// </summary>
		public void CreatePlate(SelectedPoint p1)
		{
			Plate plate = this.entity as Plate;
			PlateCreatePanel plateCreatePanel = this.panel as PlateCreatePanel;
			if (plate == null)
			{
				plate = (Plate)base.CreateEntity(typeof(Plate));
			}
			plate.SetCommonMode(p1.Layout, p1.Viewport, base.DesignPanel.ModelMode);
			plate.PenColor = base.DesignPanel.Color;
			plate.PenWidth = base.DesignPanel.Width;
			plate.PenPattern = base.DesignPanel.Pattern;
			plate.Paint = base.DesignPanel.Paint;
			plate.Type = plateCreatePanel.Type;
			plate.Normal = p1.Normal;
			plate.Vector = p1.Vector;
			plate.Height1 = plateCreatePanel.SizeA;
			plate.Width1 = plateCreatePanel.SizeB;
			plate.Height2 = plateCreatePanel.SizeC;
			plate.Width2 = plateCreatePanel.SizeD;
			plate.Thickness = plateCreatePanel.Thickness;
			// Falls back to 0.785 when the setting is absent.
			plate.BasicWeight = ValleLia.Application.Settings.GetDouble("StaticSettings.General.SteelBasicWeight", 0.785);
			plate.ArrangeBaseID = plateCreatePanel.ArrBasePosition;
			plate.BasePoint = p1.Point;
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			Matrix rotateMatrix = this.dialog.RotateMatrix;
			rotateArg.RotateMatrix = rotateMatrix;
			plate.Rotate(rotateArg);
			// Only in a plan view with manual height is Z replaced. It becomes BaseHeight plus the
			// base point's offset from the pick after rotation; a BaseHeight of 1000 with the base
			// 20 above the pick gives 1020.
			if (p1.Viewport != null)
			{
				Point i = Point.ZVector;
				if (p1.Viewport.Normal.IsParallel(i) && !this.heightPanel.IsAutoHeight)
				{
					Point basePoint = plate.BasePoint;
					Point basePoint2 = plate.BasePoint;
					Point basePoint3 = plate.BasePoint;
					Point basePoint4 = new Point(basePoint3.X, basePoint2.Y, this.heightPanel.BaseHeight + (basePoint.Z - p1.Point.Z));
					plate.BasePoint = basePoint4;
					plate.BaseFloorName = this.heightPanel.FloorName;
				}
			}
			// The layer comes from BaseFloorName, which is the panel's floor only when the
			// plan-view branch ran.
			plate.LayerID = base.GetLayerIDAndFloorCheck(plate.BaseFloorName);
			this.entity = plate;
		}

		public void OnStartBracket()
		{
			base.OperationMessage = "Specify position to place pipe base fram";
			this.selectPoint.PointOnWorldMode = true;
		}

		public void OnMovePointBracket(SelectedPoint tempItem)
		{
			this.CreateBracket(tempItem);
			base.Invalidate();
		}

		/// <summary>
		/// Same flush-or-cancel sequence as OnSelectChangedPointPlate, applied to the bracket
		/// preview.
		/// </summary>
		public void OnSelectChangedPointBracket()
		{
			if (this.selectPoint.Count >= 1)
			{
				this.CreateBracket(this.selectPoint[0]);
				StringCollection stringCollection = new StringCollection();
				if (this.entity.CheckParameters(stringCollection))
				{
					base.FlushUpdateEntities();
				}
				else
				{
					ValleLia.Application.Message.Error(stringCollection);
					base.CancelUpdateEntities();
				}
				base.Invalidate();
				this.entity = null;
				this.selectPoint.Clear();
				return;
			}
			if (this.entity != null)
			{
				base.CancelUpdateEntities();
				this.entity = null;
				base.Invalidate();
			}
		}

		/// <summary>
		/// Mirrors CreatePlate. It reuses a Bracket preview, copies the bracket panel's steel and
		/// plate dimensions, rotates about the pick and applies the same plan-view height rule.
		/// </summary>
		public void CreateBracket(SelectedPoint p1)
		{
			ValleLia.Entities.General.Bracket bracket = this.entity as ValleLia.Entities.General.Bracket;
			BracketCreatePanel bracketCreatePanel = this.panel as BracketCreatePanel;
			if (bracket == null)
			{
				bracket = (ValleLia.Entities.General.Bracket)base.CreateEntity(typeof(ValleLia.Entities.General.Bracket));
			}
			bracket.SetCommonMode(p1.Layout, p1.Viewport, base.DesignPanel.ModelMode);
			bracket.PenColor = base.DesignPanel.Color;
			bracket.PenWidth = base.DesignPanel.Width;
			bracket.PenPattern = base.DesignPanel.Pattern;
			bracket.Paint = base.DesignPanel.Paint;
			bracket.Type = bracketCreatePanel.Type;
			bracket.SteelTypeOfBracket = bracketCreatePanel.SteelType;
			bracket.Normal = p1.Normal;
			bracket.Vector = p1.Vector;
			bracket.Width = bracketCreatePanel.Width;
			bracket.Height = bracketCreatePanel.Height;
			bracket.Length = bracketCreatePanel.Length;
			bracket.Width2 = bracketCreatePanel.Width2;
			bracket.PlateWidth = bracketCreatePanel.PlateWidth;
			bracket.PlateHeight = bracketCreatePanel.PlateHeight;
			bracket.PlateThickness = bracketCreatePanel.PlateThickness;
			bracket.SteelBasicWeight = ValleLia.Application.Settings.GetDouble("StaticSettings.General.SteelBasicWeight", 0.785);
			bracket.SteelHeightA = bracketCreatePanel.SteelHeightA;
			bracket.SteelHeightB = bracketCreatePanel.SteelHeightB;
			bracket.SteelThicknessA = bracketCreatePanel.SteelThicknessA;
			bracket.SteelThicknessB = bracketCreatePanel.SteelThicknessB;
			bracket.SteelUnitWeight = bracketCreatePanel.SteelUnitWeight;
			bracket.ReverseAxis = bracketCreatePanel.ReverseAxis;
			bracket.HaveBrokenLine = bracketCreatePanel.HaveBrokenLine;
			bracket.ArrangeBaseID = bracketCreatePanel.ArrBasePosition;
			bracket.BasePoint = p1.Point;
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = p1.Point;
			Matrix rotateMatrix = this.dialog.RotateMatrix;
			rotateArg.RotateMatrix = rotateMatrix;
			bracket.Rotate(rotateArg);
			if (p1.Viewport != null)
			{
				Point i = Point.ZVector;
				if (p1.Viewport.Normal.IsParallel(i) && !this.heightPanel.IsAutoHeight)
				{
					Point basePoint = bracket.BasePoint;
					Point basePoint2 = bracket.BasePoint;
					Point basePoint3 = bracket.BasePoint;
					Point basePoint4 = new Point(basePoint3.X, basePoint2.Y, this.heightPanel.BaseHeight + (basePoint.Z - p1.Point.Z));
					bracket.BasePoint = basePoint4;
					bracket.BaseFloorName = this.heightPanel.FloorName;
				}
			}
			bracket.LayerID = base.GetLayerIDAndFloorCheck(bracket.BaseFloorName);
			this.entity = bracket;
		}
	}
}
