/*
 * Interactive command that creates fire and smoke compartment entities (FireCompartment) in three
 * shapes: a wall polyline, an arc, or a flat floor area. Input comes either from picked points,
 * which SetEntity1 turns into a preview entity on each mouse move and commits on Enter, on the
 * third arc point or at OnEnd, or from picked walls and floors, which SetEntityForSelectEntity and
 * SetEntityForSelectEntityByWall convert, the latter chaining successive walls through the
 * MargeLineForWall helpers. The mode, type, height and info panels drive the shape, layer, heights
 * and the division highlight, and most changes to them cancel the pending entity and reset the
 * picks. The fields entity, selectPoint, selectEntity and fireCompartmentInfos carry the
 * in-progress state between these callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{
	public partial class FireCompartmentCreate : ValleLia.Commands.Command
	{
		/// <summary>
		/// Point picker used in point mode; its picks, in order, are the vertices SetEntity1 turns
		/// into the entity.
		/// </summary>
		private SelectPoint selectPoint;
		/// <summary>
		/// Single-select entity picker used in entity mode; it also accepts entities from external
		/// references and is cleared after each processed pick.
		/// </summary>
		private SelectEntity selectEntity;
		/// <summary>
		/// The FireCompartment being built, or null when nothing is pending. In wall entity mode it
		/// stays set after a flush, so the next picked wall extends the same chain.
		/// </summary>
		private FireCompartment entity;
		/// <summary>
		/// Preview graphics for arc point mode (marked points and dashed guide lines), drawn in the
		/// system rubber colour.
		/// </summary>
		private RubberOfPrimitive rubberItem;
		private RubberOfPrimitive rubberItemForWall;
		private FireCompartmentModePanel modePanel;
		private FireCompartmentTypePanel typePanel;
		private FireCompartmentInfoPanel infoPanel;
		private FireCompartmentHeightPanel heightPanel;
		/// <summary>
		/// Keys of the local and external entities that can bound a compartment, gathered in
		/// OnStart and highlighted while division display is on.
		/// </summary>
		private EntityKeys wallEntities;
		/// <summary>
		/// One entry per wall picked in wall entity mode, in pick order. The chain is rebuilt from
		/// this list on every pick, and the last entry is dropped whenever a pick fails or is
		/// undone.
		/// </summary>
		private FireCompartmentCreate.FireCompartmentInfos fireCompartmentInfos;
		private const string AreaLayerInitialKey = "建築\\防火・防煙区画\\防火区画（面積）";
		private const string Article114LayerInitialKey = "建築\\防火・防煙区画\\防火区画（114条）";
		private const string ExoticUsageLayerInitialKey = "建築\\防火・防煙区画\\防火区画（異種用途）";
		private const string FireSpreadAreaLayerInitialKey = "建築\\防火・防煙区画\\防火区画（延焼エリア）";
		private const string ShaftLayerInitialKey = "建築\\防火・防煙区画\\防火区画（竪穴）";
		private const string HighRiseLayerInitialKey = "建築\\防火・防煙区画\\防火区画（高層）";
		private const string MainPartitionLayerInitialKey = "建築\\防火・防煙区画\\防火区画（防火上主要な間仕切壁）";
		private const string SmokeProofLayerInitialKey = "建築\\防火・防煙区画\\防煙区画";
		private const string Exemption31LayerInitialKey = "建築\\防火・防煙区画\\防煙区画（31m超排煙免除）";
		private const string OtherLayerInitialKey = "建築\\防火・防煙区画\\防火区画（その他）";
		public FireCompartmentCreate()
		{
		}
		/// <summary>
		/// Enables the command unless the pre-selection holds something other than AWall or AFloor,
		/// or mixes entities with different EntityName values. Local and external selections are
		/// checked separately, each against its own first name, so the two groups may differ from
		/// each other. An empty name seen before any named entity sets no reference: names "", "A",
		/// "B" disable the command only at "B".
		/// </summary>
		public static void OnCommandStatus(ValleLia.Commands.SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = true;
			if (selectEntity.Count > 0)
			{
				DbEntities entities = selectEntity.GetEntities();
				string text = "";
				IEnumerator enumerator = (entities).GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						DbEntity dbEntity = (DbEntity)enumerator.Current;
						if (!(dbEntity is ValleLia.Entities.Architecture.AWall) && !(dbEntity is AFloor))
						{
							status.Enabled = false;
							break;
						}
						if (string.IsNullOrEmpty(text))
						{
							text = dbEntity.EntityName;
						}
						else if (!(dbEntity.EntityName == text))
						{
							status.Enabled = false;
							break;
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			// External entities are checked only when the local ones passed, and the outer loop
			// stops as soon as any reference database fails.
			if (status.Enabled && selectEntity.ExternalCount > 0)
			{
				string externalEntityName = "";
				Dictionary<uint, DbEntities> externalEntities = selectEntity.GetExternalEntities();
				Dictionary<uint, DbEntities>.KeyCollection.Enumerator enumerator2 = externalEntities.Keys.GetEnumerator();
				while (enumerator2.MoveNext())
				{
					uint current = enumerator2.Current;
					IEnumerator enumerator3 = externalEntities[current].GetEnumerator();
					try
					{
						while (enumerator3.MoveNext())
						{
							DbEntity dbEntity2 = (DbEntity)enumerator3.Current;
							if (!(dbEntity2 is ValleLia.Entities.Architecture.AWall) && !(dbEntity2 is AFloor))
							{
								status.Enabled = false;
								break;
							}
							if (string.IsNullOrEmpty(externalEntityName))
							{
								externalEntityName = dbEntity2.EntityName;
							}
							else if (!(dbEntity2.EntityName == externalEntityName))
							{
								status.Enabled = false;
								break;
							}
						}
					}
					finally
					{
						IDisposable disposable2 = enumerator3 as IDisposable;
						if (disposable2 != null)
						{
							disposable2.Dispose();
						}
					}
					if (!status.Enabled)
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Builds the mode, type, height and info panels plus the design and layer panels, then the
		/// two pickers and the event wiring. The caller's pre-selection is cleared, so the command
		/// always starts with no picks; returning true lets it run.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, ValleLia.Commands.SelectEntity selectEntity)
		{
			selectEntity.Clear();
			this.modePanel = new FireCompartmentModePanel();
			this.typePanel = new FireCompartmentTypePanel(false);
			this.infoPanel = new FireCompartmentInfoPanel();
			this.heightPanel = new FireCompartmentHeightPanel(false);
			this.heightPanel.Initialize(base.FloorHeightSetting, base.Settings);
			this.heightPanel.VisibleDrawingToFloorHeight(true);
			base.AddDesignPanel(DesignPanelValueType.FireCompartment, true, true, true, true, false);
			base.AddPanel(this.modePanel, 20);
			base.AddPanel(this.typePanel, 20);
			base.AddPanel(this.heightPanel, 20);
			base.AddPanel(this.infoPanel, 20);
			// The layer panel's initial layer follows the division type, and Article84 adds no
			// layer panel. For Other, the default layer info also carries the user's division name
			// appended to the layer path.
			switch (this.typePanel.DivisionType)
			{
			case FireCompartmentDivisionType.Area:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防火区画（面積）", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.Article114:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防火区画（114条）", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.ExoticUsage:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防火区画（異種用途）", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.FireSpreadArea:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防火区画（延焼エリア）", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.Shaft:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防火区画（竪穴）", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.Article84:
				break;
			case FireCompartmentDivisionType.HighRise:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防火区画（高層）", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.MainPartition:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防火区画（防火上主要な間仕切壁）", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.SmokeProof:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防煙区画", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.Exemption31:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防煙区画（31m超排煙免除）", 1, 22, 1);
				break;
			case FireCompartmentDivisionType.Other:
				base.AddLayerPanel(LayerPanelValueType.Building, "建築\\防火・防煙区画\\防火区画（その他）", 1, 22, 1);
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（その他）" + this.typePanel.DivisionName);
				break;
			}
			this.selectPoint = new SelectPoint();
			this.selectPoint.SetBasePoint();
			this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.LayerSetting;
			// Entity picks are single-select, honour the layer setting and may come from external
			// references; the builders later shift such picks by the reference's external base
			// point.
			this.selectEntity = new ValleLia.Commands.SelectEntity();
			this.selectEntity.SetSingleSelect();
			this.selectEntity.SelectMode = ValleLia.Commands.SelectEntity.SelectModeFlags.LayerSetting;
			this.selectEntity.EnabledSelectExternal = true;
			this.rubberItem = new RubberOfPrimitive();
			System.Drawing.Color rubber = ValleLia.Application.SystemColors.Rubber;
			this.rubberItem.SetFixColor(rubber);
			// Each handler wired here resets or rebuilds the pending entity, so panel edits take
			// effect on the next preview or pick.
			this.modePanel.RadioChanged += new EventHandler(this.OnModePanelRadioChanged);
			this.modePanel.ParamChanged += new EventHandler(this.OnModePanelParamChanged);
			this.heightPanel.HeightChanged += new EventHandler(this.OnHeightPanelHeightChanged);
			this.heightPanel.DrawingToFloorHeightCheckChanged += new EventHandler(this.OnHeightPanelDrawingToFloorHeightCheckChanged);
			this.typePanel.DivisionTypeChanged += new EventHandler(this.OnTypePanelDivisionTypeChanged);
			this.infoPanel.CheckedChanged += new EventHandler(this.OnInfoPanelCheckedChanged);
			this.wallEntities = new EntityKeys();
			this.fireCompartmentInfos = new FireCompartmentCreate.FireCompartmentInfos();
			return true;
		}
		/// <summary>
		/// Applies the layer for the current division type, chooses the active picker from the mode
		/// panel, sets which height fields are editable, gathers the highlightable walls and
		/// floors, and attaches the arc preview.
		/// </summary>
		public override void OnStart()
		{
			switch (this.typePanel.DivisionType)
			{
			case FireCompartmentDivisionType.Area:
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（面積）");
				break;
			case FireCompartmentDivisionType.Article114:
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（114条）");
				break;
			case FireCompartmentDivisionType.ExoticUsage:
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（異種用途）");
				break;
			case FireCompartmentDivisionType.FireSpreadArea:
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（延焼エリア）");
				break;
			case FireCompartmentDivisionType.Shaft:
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（竪穴）");
				break;
			case FireCompartmentDivisionType.Article84:
				break;
			case FireCompartmentDivisionType.HighRise:
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（高層）");
				break;
			case FireCompartmentDivisionType.MainPartition:
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（防火上主要な間仕切壁）");
				break;
			case FireCompartmentDivisionType.SmokeProof:
				base.SetLayerInitial("建築\\防火・防煙区画\\防煙区画");
				break;
			case FireCompartmentDivisionType.Exemption31:
				base.SetLayerInitial("建築\\防火・防煙区画\\防煙区画（31m超排煙免除）");
				break;
			case FireCompartmentDivisionType.Other:
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（その他）");
				break;
			}
			if (this.modePanel.IsSelectEntity)
			{
				base.SelectItem = this.selectEntity;
			}
			else
			{
				base.SelectItem = this.selectPoint;
			}
			if (this.modePanel.IsFloorType)
			{
				this.heightPanel.EnableHeightValue(base.SelectItem == this.selectEntity, false, true, true);
			}
			else
			{
				this.heightPanel.EnableHeightValue(base.SelectItem == this.selectEntity, false, base.SelectItem == this.selectEntity, false);
			}
			// Extending to floor height is offered only when walls or arcs are picked as entities;
			// point mode and floor mode disable it.
			this.heightPanel.EnableDrawingToFloorHeight(this.modePanel.IsSelectEntity && !this.modePanel.IsFloorType);
			// The highlight list is captured once per start from the drawing and its external
			// references.
			this.wallEntities = this.GetWallAndFloorEntityofDrawing();
			if (this.infoPanel.DivisionDisplay)
			{
				this.SetWallRubberColor();
			}
			base.AddRubberItem(this.rubberItem);
			this.SetOperationMessage();
		}
		/// <summary>
		/// Drops the pending preview, then commits point input that is complete enough: a wall
		/// polyline needs at least two points and an area at least three. Unfinished arc input is
		/// discarded. Both pickers and the highlight are cleared afterwards.
		/// </summary>
		public override void OnEnd()
		{
			// Cancelling first removes the preview built with the cursor point, so
			// OnEnterForSelectPoint rebuilds the entity from the picked points alone.
			this.CancelUpdateEntities();
			this.entity = null;
			if (base.SelectItem == this.selectPoint)
			{
				if (this.modePanel.IsWallType)
				{
					if (this.selectPoint.Count > 1)
					{
						this.OnEnterForSelectPoint(FireCompartmentCreate.ModeType.Wall);
					}
				}
				else if (this.modePanel.IsFloorType && this.selectPoint.Count > 2)
				{
					this.OnEnterForSelectPoint(FireCompartmentCreate.ModeType.Floor);
				}
			}
			this.selectPoint.Clear();
			this.selectEntity.Clear();
			this.ClearWallRubberColor();
		}
		/// <summary>
		/// The context panel wraps the same panel instances the command uses, so edits made there
		/// raise the events handled here.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();
			FireCompartmentCreateContextPanel fireCompartmentCreateContextPanel = new FireCompartmentCreateContextPanel(this.modePanel, this.typePanel, this.heightPanel, this.infoPanel);
			fireCompartmentCreateContextPanel.Initialize(base.FloorHeightSetting, base.DocumentSettings);
			fireCompartmentCreateContextPanel.InitParam();
			contextForm.Panel = fireCompartmentCreateContextPanel;
			GC.KeepAlive(this);
		}
		public override void OnModeChanged()
		{
		}
		/// <summary>
		/// In point mode the pending input is committed as the current shape unless the pending
		/// entity fails the layer/floor check, in which case Enter does nothing. In entity mode
		/// OnEnterForSelectEntity either closes the current wall chain or ends the command.
		/// </summary>
		public override void OnEnter()
		{
			if (base.SelectItem == this.selectPoint)
			{
				// CheckLayerIDAndFloor returns 0 when the layer and floor are acceptable; any
				// other value blocks the commit.
				if (this.entity == null || base.CheckLayerIDAndFloor(this.entity.LayerID, this.entity.BaseFloor) == 0)
				{
					FireCompartmentCreate.ModeType modeType;
					if (this.modePanel.IsWallType)
					{
						modeType = FireCompartmentCreate.ModeType.Wall;
					}
					else
					{
						FireCompartmentCreate.ModeType modeType2;
						if (!this.modePanel.IsArcWallType)
						{
							modeType2 = FireCompartmentCreate.ModeType.Floor;
						}
						else
						{
							modeType2 = FireCompartmentCreate.ModeType.ArcWall;
						}
						modeType = modeType2;
					}
					this.OnEnterForSelectPoint(modeType);
					return;
				}
			}
			else
			{
				if (base.SelectItem == this.selectEntity)
				{
					this.OnEnterForSelectEntity();
					return;
				}
				base.CommandEnd();
			}
		}
		/// <summary>
		/// Enter is offered with no points (to end the command) or two or more (to commit), but not
		/// after a single point, which cannot form any shape.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
			if (base.SelectItem == this.selectPoint)
			{
				if (this.selectPoint.Count == 0 || this.selectPoint.Count >= 2)
				{
					status.Enabled = true;
				}
			}
			else if (base.SelectItem == this.selectEntity)
			{
				status.Enabled = true;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// When something was flushed in this session, Back undoes the last flush and drops the
		/// matching wall entry, so the next pick rebuilds the chain without that wall; once no
		/// entries remain the chain entity is forgotten. With nothing flushed, Back ends the
		/// command.
		/// </summary>
		public override void OnBack()
		{
			if (base.FlushCount > 0)
			{
				base.Undo();
				if (this.fireCompartmentInfos.Count > 0)
				{
					int index = this.fireCompartmentInfos.Count - 1;
					this.fireCompartmentInfos.RemoveAt(index);
				}
				if (this.entity != null && this.fireCompartmentInfos.Count == 0)
				{
					this.entity = null;
				}
				if (this.infoPanel.DivisionDisplay)
				{
					this.SetWallRubberColor();
					return;
				}
			}
			else
			{
				base.CommandEnd();
				this.entity = null;
			}
		}
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Once a point is picked, every mouse move rebuilds the preview entity through SetEntity1
		/// with the cursor as the trailing point. Arc mode also draws guides: with one point, that
		/// point and a line to the cursor; with two, both ends, the chord and a line from the
		/// chord's midpoint to the cursor projected onto the chord's perpendicular guide.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (this.selectPoint.Count > 0)
			{
				if (this.modePanel.IsArcWallType)
				{
					this.rubberItem.Clear();
					if (this.selectPoint.Count == 1)
					{
						this.AddRubberPoint(tempItem, this.selectPoint[0].Point);
						this.AddRubberLine(tempItem, this.selectPoint[0].Point, tempItem.Point);
					}
					if (this.selectPoint.Count == 2)
					{
						Point projectPoint = this.GetProjectPoint(tempItem, tempItem.Point);
						this.AddRubberPoint(tempItem, this.selectPoint[0].Point);
						this.AddRubberPoint(tempItem, this.selectPoint[1].Point);
						this.AddRubberPoint(tempItem, projectPoint);
						this.AddRubberLine(tempItem, this.selectPoint[0].Point, this.selectPoint[1].Point);
						// Midpoint of the chord; ends (0,0) and (10,0) give (5,0).
						Point point = (this.selectPoint[0].Point + this.selectPoint[1].Point) / 2.0;
						this.AddRubberLine(tempItem, point, projectPoint);
					}
					if (this.selectPoint.Count > 0)
					{
						// Rubber primitives use the paper coordinates of the cursor's layout, so
						// the layout is reassigned on every move.
						this.rubberItem.LayoutID = tempItem.Layout.ID;
						this.rubberItem.Visible = true;
					}
				}
				this.SetEntity1(tempItem);
				base.SetRedrawRubber();
				base.Invalidate();
			}
		}
		/// <summary>
		/// When the cursor leaves the view, polyline and area previews are rebuilt from the picked
		/// points only, while an arc preview is dropped because an arc needs the cursor as its
		/// third point.
		/// </summary>
		public override void OnLeavePoint()
		{
			if (this.selectPoint.Count > 0)
			{
				if (!this.modePanel.IsArcWallType)
				{
					this.SetEntity1(null);
					base.Invalidate();
				}
				else if (this.entity != null)
				{
					this.CancelUpdateEntities();
					this.entity = null;
					base.Invalidate();
				}
				this.rubberItem.Clear();
				base.SetRedrawRubber();
			}
		}
		/// <summary>
		/// Runs after each point pick or removal and advances the input state: no points resets
		/// everything, arc mode with one or two points only moves the base point and drops the
		/// preview, and otherwise the entity is rebuilt and, on an arc's third point, validated and
		/// flushed.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			if (this.selectPoint.Count == 0)
			{
				if (this.entity != null)
				{
					this.CancelUpdateEntities();
					this.entity = null;
					base.Invalidate();
				}
				this.selectPoint.SetBasePoint();
				this.rubberItem.Clear();
				if (this.infoPanel.DivisionDisplay)
				{
					this.SetWallRubberColor();
				}
				base.SetRedrawRubber();
			}
			else if (this.modePanel.IsArcWallType && this.selectPoint.Count < 3)
			{
				if (this.selectPoint.Count == 1)
				{
					// The first arc end becomes the base point, so the second pick is made
					// relative to it.
					int index = this.selectPoint.Count - 1;
					ref readonly Point ptr = ref this.selectPoint[index].Point;
					this.selectPoint.SetBasePoint(ptr);
					this.CancelUpdateEntities();
					this.entity = null;
					if (this.infoPanel.DivisionDisplay)
					{
						this.SetWallRubberColor();
					}
				}
				else
				{
					// After the second arc end the base point is reset, because the third pick is
					// a displacement across the chord rather than a continuation.
					this.selectPoint.SetBasePoint();
					this.CancelUpdateEntities();
					this.entity = null;
					if (this.infoPanel.DivisionDisplay)
					{
						this.SetWallRubberColor();
					}
					base.SetRedrawRubber();
				}
			}
			else
			{
				// A layer or floor that fails the check leaves the picks and the entity untouched
				// and skips the prompt update.
				if (this.entity != null && base.CheckLayerIDAndFloor(this.entity.LayerID, this.entity.BaseFloor) != 0)
				{
					GC.KeepAlive(this);
					return;
				}
				if (this.SetEntity1(null))
				{
					int index2 = this.selectPoint.Count - 1;
					ref readonly Point ptr2 = ref this.selectPoint[index2].Point;
					// The newest point becomes the base point for the next pick.
					this.selectPoint.SetBasePoint(ptr2);
					if (this.modePanel.IsArcWallType)
					{
						// The third arc point completes the shape: valid parameters are written
						// and flushed, invalid ones are reported and the pending entity is
						// cancelled; either way the picks and preview reset for a new arc.
						if (this.selectPoint.Count >= 3)
						{
							if (this.entity != null)
							{
								StringCollection stringCollection = new StringCollection();
								if (this.entity.CheckParameters(stringCollection))
								{
									this.entity.ReNewFireCompartmentData();
									base.FlushUpdateEntities();
								}
								else
								{
									Message.Error(stringCollection);
									this.CancelUpdateEntities();
								}
							}
							this.selectPoint.Clear();
							this.selectPoint.SetBasePoint();
							this.rubberItem.Clear();
							this.entity = null;
							if (this.infoPanel.DivisionDisplay)
							{
								this.SetWallRubberColor();
							}
						}
						else if (this.selectPoint.Count != 1)
						{
							this.selectPoint.SetBasePoint();
						}
					}
					else if (this.entity != null)
					{
						// A single wall point has no segment yet, so only the base point moves.
						if (this.modePanel.IsWallType && this.selectPoint.Count == 1)
						{
							int index3 = this.selectPoint.Count - 1;
							ref readonly Point ptr3 = ref this.selectPoint[index3].Point;
							this.selectPoint.SetBasePoint(ptr3);
						}
						else
						{
							// From the second point on, a polyline or area that fails
							// CheckParameters is reported and all input restarts; otherwise its
							// derived data is refreshed but it stays pending until Enter or OnEnd
							// commits it through OnEnterForSelectPoint.
							StringCollection stringCollection2 = new StringCollection();
							if (!this.entity.CheckParameters(stringCollection2) && this.selectPoint.Count != 1)
							{
								Message.Error(stringCollection2);
								this.CancelUpdateEntities();
								this.selectPoint.Clear();
								this.selectPoint.SetBasePoint();
								this.rubberItem.Clear();
								this.entity = null;
								if (this.infoPanel.DivisionDisplay)
								{
									this.SetWallRubberColor();
								}
							}
							else
							{
								this.entity.ReNewFireCompartmentData();
								if (this.modePanel.IsArcWallType)
								{
									base.FlushUpdateEntities();
								}
								int index4 = this.selectPoint.Count - 1;
								ref readonly Point ptr4 = ref this.selectPoint[index4].Point;
								this.selectPoint.SetBasePoint(ptr4);
							}
						}
					}
				}
				else
				{
					this.CancelUpdateEntities();
					this.entity = null;
					base.Invalidate();
				}
			}
			this.SetOperationMessage();
		}
		/// <summary>
		/// Filters each candidate point. While an entity is pending, its own layer and base floor
		/// are checked; before that, the floor SetEntity1 would choose as base is checked instead.
		/// Points whose pick normal is near 90 degrees from Point.ZVector are refused.
		/// </summary>
		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			if (this.entity != null)
			{
				if (base.CheckLayerIDAndFloor(this.entity.LayerID, this.entity.BaseFloor) != 0)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else
			{
				// Area mode always bases on FloorName1. Wall and arc modes use the floor at the
				// lower rounded height: FloorName1 at 6000 and FloorName2 at 3000 give FloorName2,
				// and equal heights keep FloorName1. An empty choice falls back to whichever name
				// is set.
				string text = this.heightPanel.FloorName1;
				if (!this.modePanel.IsFloorType)
				{
					double value = base.FloorHeightSetting.GetHeight(this.heightPanel.FloorName1, this.heightPanel.Height1);
					value = Calc.Round(value);
					double value2 = base.FloorHeightSetting.GetHeight(this.heightPanel.FloorName2, this.heightPanel.Height2);
					value2 = Calc.Round(value2);
					if (value < value2 || Calc.IsNearValue(value, value2))
					{
						text = this.heightPanel.FloorName1;
					}
					else
					{
						text = this.heightPanel.FloorName2;
					}
					if (string.IsNullOrEmpty(text))
					{
						if (!string.IsNullOrEmpty(this.heightPanel.FloorName1))
						{
							text = this.heightPanel.FloorName1;
						}
						else if (!string.IsNullOrEmpty(this.heightPanel.FloorName2))
						{
							text = this.heightPanel.FloorName2;
						}
					}
				}
				if (base.CheckLayerIDAndFloor(text) != 0)
				{
					return false;
				}
			}
			Point zVector = Point.ZVector;
			double normalAngle = Point.Angle(tempItem.Normal, zVector);
			if (Angle.IsNear(normalAngle, 90.0))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Accepts only entities that fit the current shape: for walls, straight AWall entities
		/// whose normal is parallel to Point.ZVector, or entities whose IFC class is
		/// IfcWallStandardCase or IfcWall; for arcs, arc AWall entities with that normal; for
		/// floors, AFloor entities with that normal or IfcSlab entities.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (this.modePanel.IsWallType)
			{
				ValleLia.Entities.Architecture.AWall aWall = entity as ValleLia.Entities.Architecture.AWall;
				if (aWall != null && aWall.Type == ValleLia.Entities.Architecture.AWall.WallType.Line && aWall.Normal.IsParallel(Point.ZVector))
				{
					GC.KeepAlive(this);
					return true;
				}
				ValleLia.Entities.Entity entity2 = entity as ValleLia.Entities.Entity;
				if (entity2 != null)
				{
					IfcInformation ifcInformation = entity2.GetIfcInformation();
					if (ifcInformation != null)
					{
						string b = "IfcWallStandardCase";
						if (ifcInformation.EntityClassIDOfLatestVersion == b)
						{
							GC.KeepAlive(this);
							return true;
						}
						b = "IfcWall";
						if (ifcInformation.EntityClassIDOfLatestVersion == b)
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			else if (this.modePanel.IsArcWallType)
			{
				ValleLia.Entities.Architecture.AWall aWall2 = entity as ValleLia.Entities.Architecture.AWall;
				if (aWall2 != null && aWall2.Type == ValleLia.Entities.Architecture.AWall.WallType.Arc && aWall2.Normal.IsParallel(Point.ZVector))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			else if (this.modePanel.IsFloorType)
			{
				AFloor aFloor = entity as AFloor;
				if (aFloor != null && aFloor.Normal.IsParallel(Point.ZVector))
				{
					GC.KeepAlive(this);
					return true;
				}
				ValleLia.Entities.Entity entity3 = entity as ValleLia.Entities.Entity;
				if (entity3 != null)
				{
					IfcInformation ifcInformation2 = entity3.GetIfcInformation();
					if (ifcInformation2 != null)
					{
						string b = "IfcSlab";
						if (ifcInformation2.EntityClassIDOfLatestVersion == b)
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			return false;
		}
		public override void OnSelectChangedEntity()
		{
			this.OnSelectChangedEntityProc();
		}
		/// <summary>
		/// Sets the prompt from the shape, the input mode and, for arc point input, the number of
		/// points picked; any other arc count leaves the previous prompt in place.
		/// </summary>
		public void SetOperationMessage()
		{
			if (this.modePanel.IsWallType)
			{
				if (this.modePanel.IsSelectEntity)
				{
					base.OperationMessage = "Specify the wall on which the Fire/Smoke Compartment is to be constructed.";
					return;
				}
				base.OperationMessage = "Specify the vertex of the Fire/Smoke Compartment to be drawn.";
				return;
			}
			else if (this.modePanel.IsArcWallType)
			{
				if (this.modePanel.IsSelectEntity)
				{
					base.OperationMessage = "Specifies the arc wall on which to draw the Fire/Smoke Compartment.";
					return;
				}
				if (this.selectPoint.Count == 0)
				{
					base.OperationMessage = string.Format("Specify two locations that {0} be both ends of the wall. The first point specifies the position to draw {0}", "Arc wall");
					return;
				}
				if (this.selectPoint.Count == 1)
				{
					base.OperationMessage = "The second point specifies the width of the arc wall.";
					return;
				}
				if (this.selectPoint.Count == 2)
				{
					base.OperationMessage = "The third point specifies the displacement of the arc wall.";
					return;
				}
			}
			else
			{
				if (this.modePanel.IsSelectEntity)
				{
					base.OperationMessage = "Specify the floor on which the Fire/Smoke Compartment is to be constructed.";
					return;
				}
				base.OperationMessage = "Specify the vertex of the Fire/Smoke Compartment to be drawn.";
			}
		}
		/// <summary>
		/// Builds or updates the pending entity from the picked points plus an optional trailing
		/// cursor point. Layer and pen come from the layer and design panels on every call. Wall
		/// mode flattens the points to the lower panel height and spans to the higher; arc mode
		/// does the same with exactly three points; area mode uses FloorName1's height and zero
		/// depth. With no picked points nothing changes. Every path returns true.
		/// </summary>
		private bool SetEntity1(SelectedPoint tempPoint, FireCompartmentCreate.ModeType modeType)
		{
			if (this.selectPoint.Count > 0)
			{
				if (this.entity == null)
				{
					// Created once per shape; later calls only overwrite its properties and
					// points.
					this.entity = (FireCompartment)base.CreateEntity(typeof(FireCompartment));
				}
				this.entity.LayerID = base.GetLayerID();
				this.entity.PenColor = base.DesignPanel.Color;
				this.entity.PenWidth = base.DesignPanel.Width;
				this.entity.PenPattern = base.DesignPanel.Pattern;
				this.entity.Paint = base.DesignPanel.Paint;
				this.entity.SetDivisionTypeAndName(this.typePanel.DivisionType, this.typePanel.DivisionName);
				if (modeType == FireCompartmentCreate.ModeType.Wall)
				{
					this.entity.Type = FireCompartment.FireRetardingType.Line;
					PointArray pointArray = new PointArray();
					for (int i = 0; i < this.selectPoint.Count; i++)
					{
						pointArray.Add(this.selectPoint[i].Point);
					}
					if (tempPoint != null)
					{
						pointArray.Add(tempPoint.Point);
					}
					// Heights are rounded before comparing: FloorName1 at 3000 and FloorName2 at
					// 6000 give bottom 3000, top 6000 and Depth 3000; with the values swapped the
					// bottom floor name becomes FloorName2.
					double value = base.FloorHeightSetting.GetHeight(this.heightPanel.FloorName1, this.heightPanel.Height1);
					value = Calc.Round(value);
					double value2 = base.FloorHeightSetting.GetHeight(this.heightPanel.FloorName2, this.heightPanel.Height2);
					value2 = Calc.Round(value2);
					double topHeight;
					double bottomHeight;
					string text;
					if (value < value2 || Calc.IsNearValue(value, value2))
					{
						bottomHeight = value;
						topHeight = value2;
						text = this.heightPanel.FloorName1;
					}
					else
					{
						bottomHeight = value2;
						topHeight = value;
						text = this.heightPanel.FloorName2;
					}
					// Each point keeps its X and Y and gets Z equal to bottomHeight, so the
					// polyline lies on the bottom plane whatever height was picked.
					for (int j = 0; j < pointArray.Count; j++)
					{
						Point point = pointArray[j];
						Point point2 = pointArray[j];
						Point value3 = new Point(point2.X, point.Y, bottomHeight);
						pointArray[j] = value3;
					}
					this.entity.SetPoints(pointArray);
					this.entity.Height = bottomHeight;
					// An empty bottom floor name falls back to FloorName1, then FloorName2; if
					// both are empty, BaseFloorName keeps its previous value.
					if (!string.IsNullOrEmpty(text))
					{
						this.entity.BaseFloorName = text;
					}
					else if (!string.IsNullOrEmpty(this.heightPanel.FloorName1))
					{
						this.entity.BaseFloorName = this.heightPanel.FloorName1;
					}
					else if (!string.IsNullOrEmpty(this.heightPanel.FloorName2))
					{
						this.entity.BaseFloorName = this.heightPanel.FloorName2;
					}
					this.entity.Depth = topHeight - bottomHeight;
					GC.KeepAlive(this);
					return true;
				}
				if (modeType == FireCompartmentCreate.ModeType.ArcWall)
				{
					// An arc needs three points: the two picked ends plus a third pick or the
					// cursor. With fewer than two points, or two points and no cursor, the entity
					// is left unchanged.
					if (this.selectPoint.Count >= 2 && (this.selectPoint.Count != 2 || tempPoint != null))
					{
						this.entity.Type = FireCompartment.FireRetardingType.Arc;
						PointArray pointArray2 = new PointArray();
						pointArray2.Add(this.selectPoint[0].Point);
						pointArray2.Add(this.selectPoint[1].Point);
						if (this.selectPoint.Count > 2)
						{
							pointArray2.Add(this.selectPoint[2].Point);
						}
						else
						{
							pointArray2.Add(tempPoint.Point);
						}
						Point point3 = pointArray2[1];
						Point point4 = pointArray2[0];
						// A third point on the chord line gives no arc, so the entity becomes a
						// straight Line between the two ends.
						if (new Line(point4, point3).IsOnLine(pointArray2[2]))
						{
							this.entity.Type = FireCompartment.FireRetardingType.Line;
							pointArray2.Clear();
							Point value4 = this.selectPoint[0].Point;
							pointArray2.Add(value4);
							Point value5 = this.selectPoint[1].Point;
							pointArray2.Add(value5);
						}
						double value6 = base.FloorHeightSetting.GetHeight(this.heightPanel.FloorName1, this.heightPanel.Height1);
						value6 = Calc.Round(value6);
						double value7 = base.FloorHeightSetting.GetHeight(this.heightPanel.FloorName2, this.heightPanel.Height2);
						value7 = Calc.Round(value7);
						double topHeight;
						double height;
						string bottomFloorName;
						if (value6 < value7 || Calc.IsNearValue(value6, value7))
						{
							height = value6;
							topHeight = value7;
							bottomFloorName = this.heightPanel.FloorName1;
						}
						else
						{
							height = value7;
							topHeight = value6;
							bottomFloorName = this.heightPanel.FloorName2;
						}
						for (int k = 0; k < pointArray2.Count; k++)
						{
							Point point5 = pointArray2[k];
							Point point6 = pointArray2[k];
							Point value8 = new Point(point6.X, point5.Y, height);
							pointArray2[k] = value8;
						}
						this.entity.SetPoints(pointArray2);
						this.entity.Height = height;
						if (!string.IsNullOrEmpty(bottomFloorName))
						{
							this.entity.BaseFloorName = bottomFloorName;
						}
						else if (!string.IsNullOrEmpty(this.heightPanel.FloorName1))
						{
							this.entity.BaseFloorName = this.heightPanel.FloorName1;
						}
						else if (!string.IsNullOrEmpty(this.heightPanel.FloorName2))
						{
							this.entity.BaseFloorName = this.heightPanel.FloorName2;
						}
						this.entity.Depth = topHeight - height;
						GC.KeepAlive(this);
						return true;
					}
					else
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				else
				{
					// Area mode: all points sit at FloorName1's rounded height and Depth is 0, so
					// the compartment is a flat outline.
					this.entity.Type = FireCompartment.FireRetardingType.Area;
					PointArray pointArray3 = new PointArray();
					for (int l = 0; l < this.selectPoint.Count; l++)
					{
						pointArray3.Add(this.selectPoint[l].Point);
					}
					if (tempPoint != null)
					{
						pointArray3.Add(tempPoint.Point);
					}
					double value9 = base.FloorHeightSetting.GetHeight(this.heightPanel.FloorName1, this.heightPanel.Height1);
					value9 = Calc.Round(value9);
					for (int m = 0; m < pointArray3.Count; m++)
					{
						Point point7 = pointArray3[m];
						Point point8 = pointArray3[m];
						Point value10 = new Point(point8.X, point7.Y, value9);
						pointArray3[m] = value10;
					}
					this.entity.SetPoints(pointArray3);
					this.entity.Height = value9;
					this.entity.BaseFloorName = this.heightPanel.FloorName1;
					this.entity.Depth = 0.0;
					GC.KeepAlive(this);
					return true;
				}
			}
			return true;
		}
		/// <summary>
		/// Chooses the shape from the mode panel: wall, else arc, else floor.
		/// </summary>
		private bool SetEntity1(SelectedPoint tempPoint)
		{
			bool result = this.SetEntity1(tempPoint, this.modePanel.IsWallType ? FireCompartmentCreate.ModeType.Wall : (this.modePanel.IsArcWallType ? FireCompartmentCreate.ModeType.ArcWall : FireCompartmentCreate.ModeType.Floor));
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// Converts one picked arc wall or floor into the pending entity through
		/// GetPointsForFireCompartment. An arc whose three points are collinear becomes a two-point
		/// Line. The height comes from the points' centre; arc walls take the wall's depth,
		/// optionally raised to the floor height. External picks are shifted by their external base
		/// point. Returns false only when point extraction fails; other cases return true with just
		/// the pen, layer and division set.
		/// </summary>
		private bool SetEntityForSelectEntity(List<SelectedEntity> ents)
		{
			string text = null;
			if (this.entity == null)
			{
				this.entity = (FireCompartment)base.CreateEntity(typeof(FireCompartment));
			}
			this.entity.LayerID = base.GetLayerID();
			this.entity.PenColor = base.DesignPanel.Color;
			this.entity.PenWidth = base.DesignPanel.Width;
			this.entity.PenPattern = base.DesignPanel.Pattern;
			this.entity.Paint = base.DesignPanel.Paint;
			this.entity.SetDivisionTypeAndName(this.typePanel.DivisionType, this.typePanel.DivisionName);
			if (this.modePanel.IsArcWallType && ents.Count == 1)
			{
				ValleLia.Entities.Architecture.AWall aWall = ents[0].Entity as ValleLia.Entities.Architecture.AWall;
				if (aWall != null && aWall.Type == ValleLia.Entities.Architecture.AWall.WallType.Arc)
				{
					PointArray pointArray = new PointArray();
					text = "";
					double depth = 0.0;
					FireCompartment.FireRetardingType type = FireCompartment.FireRetardingType.Line;
					if (!base.GetPointsForFireCompartment(ents[0].Entity, ref type, pointArray, ref text, ref depth))
					{
						GC.KeepAlive(this);
						return false;
					}
					Point point = pointArray[1];
					Point point2 = pointArray[0];
					Line line = new Line(point2, point);
					if (line.IsOnLine(pointArray[2]))
					{
						type = FireCompartment.FireRetardingType.Line;
						PointArray pointArray2 = pointArray.Clone();
						pointArray.Clear();
						Point value = pointArray2[0];
						pointArray.Add(value);
						Point value2 = pointArray2[1];
						pointArray.Add(value2);
					}
					this.entity.Type = type;
					this.entity.ClearPoint();
					this.entity.SetPoints(pointArray);
					Point centerPoint = pointArray.CenterPoint;
					this.entity.Height = centerPoint.Z;
					this.entity.BaseFloorName = aWall.BaseFloorName;
					depth = aWall.Depth;
					// Extension to floor height: with a floor level of 3000, an entity height of
					// 3000 and a floor height of 3500, the candidate is 3000 − 3000 + 3500 = 3500,
					// used only when larger than the wall's own depth. A floor height of zero or
					// less skips this.
					if (this.heightPanel.IsDrawingToFloorHeight)
					{
						double num = 0.0;
						base.FloorHeightSetting.GetFloorHeight(aWall.BaseFloorName, ref num);
						if (num > 0.0)
						{
							double height = base.FloorHeightSetting.GetFloorData(aWall.BaseFloorName).Height;
							num = height - this.entity.Height + num;
							if (num > depth)
							{
								depth = num;
							}
						}
					}
					this.entity.Depth = depth;
					// An external wall's geometry is in its reference's coordinates, so the entity
					// is shifted by the reference's base point after its geometry is set.
					if (aWall.IsExternal)
					{
						MoveArg moveArg = new MoveArg();
						Point externalBasePoint = aWall.ExternalBasePoint;
						moveArg.MoveVector = externalBasePoint;
						this.entity.Move(moveArg);
					}
				}
			}
			else if (this.modePanel.IsFloorType && ents.Count == 1)
			{
				PointArray pointArray3 = new PointArray();
				text = "";
				double depth2 = 0.0;
				FireCompartment.FireRetardingType type2 = FireCompartment.FireRetardingType.Line;
				if (!base.GetPointsForFireCompartment(ents[0].Entity, ref type2, pointArray3, ref text, ref depth2))
				{
					GC.KeepAlive(this);
					return false;
				}
				this.entity.Type = type2;
				this.entity.ClearPoint();
				this.entity.SetPoints(pointArray3);
				Point centerPoint2 = pointArray3.CenterPoint;
				this.entity.Height = centerPoint2.Z;
				this.entity.BaseFloorName = text;
				// A floor compartment is flat, so depth is forced to 0 whatever
				// GetPointsForFireCompartment reported.
				this.entity.Depth = 0.0;
				if (ents[0].Entity.IsExternal)
				{
					MoveArg moveArg2 = new MoveArg();
					Point externalBasePoint2 = ents[0].Entity.ExternalBasePoint;
					moveArg2.MoveVector = externalBasePoint2;
					this.entity.Move(moveArg2);
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Adds the newly picked wall to fireCompartmentInfos and rebuilds the whole chain in pick
		/// order: the first wall becomes a two-point line and each later wall is joined on through
		/// MargeLineForWall with the previous and current entries. A failed join returns false,
		/// after which the caller drops the new entry. Only wall mode is handled; other modes and
		/// an empty pick list return false.
		/// </summary>
		private bool SetEntityForSelectEntityByWall(List<SelectedEntity> ents)
		{
			string text = null;
			if (ents.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.entity == null)
			{
				this.entity = (FireCompartment)base.CreateEntity(typeof(FireCompartment));
			}
			this.entity.LayerID = base.GetLayerID();
			this.entity.PenColor = base.DesignPanel.Color;
			this.entity.PenWidth = base.DesignPanel.Width;
			this.entity.PenPattern = base.DesignPanel.Pattern;
			this.entity.Paint = base.DesignPanel.Paint;
			this.entity.SetDivisionTypeAndName(this.typePanel.DivisionType, this.typePanel.DivisionName);
			if (this.modePanel.IsWallType)
			{
				this.entity.Type = FireCompartment.FireRetardingType.Line;
				this.entity.ClearPoint();
				// The pick is converted from paper to model coordinates and stored, because later
				// joins use it to choose which side of a crossing to keep.
				Point value = ents[0].SelectPaperPoint;
				Point value2 = ents[0].Viewport.PointToModel(value);
				FireCompartmentCreate.FireCompartmentInfo fireCompartmentInfo = new FireCompartmentCreate.FireCompartmentInfo();
				fireCompartmentInfo.SelectedPoint = value2;
				fireCompartmentInfo.SelectedEntity = ents[0].Entity;
				this.fireCompartmentInfos.Add(fireCompartmentInfo);
				for (int i = 0; i < this.fireCompartmentInfos.Count; i++)
				{
					PointArray pointArray = this.entity.GetPoints();
					PointArray pointArray2 = new PointArray();
					text = "";
					double wallDepth = 0.0;
					Point point = default(Point);
					Point point2 = default(Point);
					Point point3 = default(Point);
					Point normal = default(Point);
					// Straight AWall entities give their lower left and right points, base point,
					// normal and depth directly; anything else goes through
					// GetPointsForFireCompartment and uses its first two points, their centre and
					// Point.ZVector as normal. Entities whose points cannot be read are skipped.
					ValleLia.Entities.Architecture.AWall aWall = this.fireCompartmentInfos[i].SelectedEntity as ValleLia.Entities.Architecture.AWall;
					if (aWall != null && aWall.Type == ValleLia.Entities.Architecture.AWall.WallType.Line)
					{
						text = aWall.BaseFloorName;
						point = aWall.LeftPointOfLower;
						point2 = aWall.RightPointOfLower;
						point3 = aWall.BasePoint;
						normal = aWall.Normal;
						wallDepth = aWall.Depth;
					}
					else
					{
						FireCompartment.FireRetardingType type = FireCompartment.FireRetardingType.Line;
						if (!base.GetPointsForFireCompartment(this.fireCompartmentInfos[i].SelectedEntity, ref type, pointArray2, ref text, ref wallDepth))
						{
							continue;
						}
						point = pointArray2[0];
						point2 = pointArray2[1];
						point3 = pointArray2.CenterPoint;
						normal = Point.ZVector;
					}
					// The picked entity's base floor drives the floor-height extension, computed
					// as in SetEntityForSelectEntity.
					if (this.heightPanel.IsDrawingToFloorHeight)
					{
						string baseFloorName = this.fireCompartmentInfos[i].SelectedEntity.BaseFloor;
						double num2 = 0.0;
						base.FloorHeightSetting.GetFloorHeight(baseFloorName, ref num2);
						if (num2 > 0.0)
						{
							num2 = base.FloorHeightSetting.GetFloorData(baseFloorName).Height - point3.Z + num2;
							if (num2 > wallDepth)
							{
								wallDepth = num2;
							}
						}
					}
					// Current top of the chain, its depth plus base Z; AdjustHeight can only raise
					// it.
					double topHeight = this.entity.Depth + this.entity.BasePoint.Z;
					// The first wall starts the chain: CreateLine flattens its ends, then
					// AdjustHeight lifts them to the wall's base Z. The top is base point plus
					// normal × depth, so a base at 0, a normal of (0,0,1) and depth 2700 give a
					// top of 2700.
					if (pointArray.Count == 0)
					{
						if (!this.CreateLine(point, point2, pointArray))
						{
							GC.KeepAlive(this);
							return false;
						}
						Point point4 = normal * wallDepth;
						Point point5 = point3 + point4;
						topHeight = point5.Z;
						this.AdjustHeight(point3, normal, wallDepth, pointArray, ref topHeight);
					}
					else
					{
						if (i - 1 < 0)
						{
							GC.KeepAlive(this);
							return false;
						}
						if (!this.MargeLineForWall(point, point2, this.fireCompartmentInfos[i - 1], this.fireCompartmentInfos[i], pointArray))
						{
							GC.KeepAlive(this);
							return false;
						}
						// Later walls use the overload that keeps the chain's base Z unless the
						// new wall sits lower, so the chain's bottom follows the lowest wall base
						// and its top the highest wall top.
						this.AdjustHeight(point3, normal, wallDepth, this.entity.BasePoint.Z, pointArray, ref topHeight);
					}
					this.entity.SetPoints(pointArray);
					Point centerPoint = pointArray.CenterPoint;
					this.entity.Height = centerPoint.Z;
					// Depth is recomputed from the possibly raised top against the entity's base
					// point after the new points are set.
					this.entity.Depth = topHeight - this.entity.BasePoint.Z;
					this.entity.BaseFloorName = text;
				}
				// The shift uses the external base point of the entity in the current pick.
				if (ents[0].Entity.IsExternal)
				{
					MoveArg moveArg = new MoveArg();
					Point externalBasePoint = ents[0].Entity.ExternalBasePoint;
					moveArg.MoveVector = externalBasePoint;
					this.entity.Move(moveArg);
				}
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// When the shape or input mode is switched, complete point input is first committed with
		/// the newly selected shape; then all picks, wall entries and previews are reset and the
		/// active picker is swapped between point and entity picking. Height fields, highlight and
		/// prompt are refreshed for the new state.
		/// </summary>
		private void OnModePanelRadioChanged(object sender, EventArgs e)
		{
			this.CancelUpdateEntities();
			this.entity = null;
			if (base.SelectItem == this.selectPoint)
			{
				if (this.modePanel.IsWallType)
				{
					if (this.selectPoint.Count > 1)
					{
						this.OnEnterForSelectPoint(FireCompartmentCreate.ModeType.Wall);
					}
				}
				else if (this.modePanel.IsFloorType && this.selectPoint.Count > 2)
				{
					this.OnEnterForSelectPoint(FireCompartmentCreate.ModeType.Floor);
				}
			}
			this.entity = null;
			this.rubberItem.Clear();
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			this.selectEntity.Clear();
			this.fireCompartmentInfos.Clear();
			if (base.SelectItem == this.selectPoint)
			{
				base.SelectItem = this.selectEntity;
			}
			else
			{
				// The picker is toggled from its current value rather than read from the mode
				// panel.
				base.SelectItem = this.selectPoint;
			}
			if (this.modePanel.IsFloorType)
			{
				this.heightPanel.EnableHeightValue(base.SelectItem == this.selectEntity, false, true, true);
			}
			else
			{
				this.heightPanel.EnableHeightValue(base.SelectItem == this.selectEntity, false, base.SelectItem == this.selectEntity, false);
			}
			this.heightPanel.EnableDrawingToFloorHeight(this.modePanel.IsSelectEntity && !this.modePanel.IsFloorType);
			this.SetFireCompartmentRubberColor();
			this.SetOperationMessage();
		}
		private void OnModePanelParamChanged(object sender, EventArgs e)
		{
			// Unlike the radio handler, the pending entity's own shape decides what to commit, so
			// input is committed as the shape it was drawn as; arc entities, or no pending entity,
			// commit nothing.
			FireCompartmentCreate.ModeType modeType = FireCompartmentCreate.ModeType.None;
			if (this.entity != null)
			{
				if (this.entity.Type == FireCompartment.FireRetardingType.Line)
				{
					modeType = FireCompartmentCreate.ModeType.Wall;
				}
				else
				{
					modeType = ((this.entity.Type == FireCompartment.FireRetardingType.Arc) ? FireCompartmentCreate.ModeType.ArcWall : FireCompartmentCreate.ModeType.Floor);
				}
			}
			this.CancelUpdateEntities();
			this.entity = null;
			if (base.SelectItem == this.selectPoint)
			{
				if (modeType == FireCompartmentCreate.ModeType.Wall)
				{
					if (this.selectPoint.Count > 1)
					{
						this.OnEnterForSelectPoint(FireCompartmentCreate.ModeType.Wall);
					}
				}
				else if (modeType == FireCompartmentCreate.ModeType.Floor && this.selectPoint.Count > 2)
				{
					this.OnEnterForSelectPoint(FireCompartmentCreate.ModeType.Floor);
				}
			}
			this.entity = null;
			this.rubberItem.Clear();
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			this.selectEntity.Clear();
			this.fireCompartmentInfos.Clear();
			if (this.modePanel.IsFloorType)
			{
				this.heightPanel.EnableHeightValue(base.SelectItem == this.selectEntity, false, true, true);
			}
			else
			{
				this.heightPanel.EnableHeightValue(base.SelectItem == this.selectEntity, false, base.SelectItem == this.selectEntity, false);
			}
			this.SetFireCompartmentRubberColor();
			base.SelectItem = null;
			// The active picker is then taken from the mode panel rather than toggled.
			if (this.modePanel.IsSelectEntity)
			{
				base.SelectItem = this.selectEntity;
			}
			else
			{
				base.SelectItem = this.selectPoint;
			}
			this.heightPanel.EnableDrawingToFloorHeight(this.modePanel.IsSelectEntity && !this.modePanel.IsFloorType);
			this.SetOperationMessage();
		}
		private void OnInfoPanelCheckedChanged(object sender, EventArgs e)
		{
			this.SetFireCompartmentRubberColor();
		}
		/// <summary>
		/// Height edits only affect wall chains built from picked entities, where they re-run the
		/// selection processing.
		/// </summary>
		private void OnHeightPanelHeightChanged(object sender, EventArgs e)
		{
			if (base.SelectItem == this.selectEntity && this.modePanel.IsWallType)
			{
				this.OnSelectChangedEntity();
			}
		}
		/// <summary>
		/// Changing the floor-height option discards the picked walls and the chain reference, so
		/// the next pick starts a new chain.
		/// </summary>
		private void OnHeightPanelDrawingToFloorHeightCheckChanged(object sender, EventArgs e)
		{
			this.selectEntity.Clear();
			this.entity = null;
			this.fireCompartmentInfos.Clear();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Re-targets the default and initial layer for the new division type; Article84 changes
		/// neither. With no pending entity, pending updates are cancelled first. For Other, the
		/// default layer info includes the division name while the initial layer uses the plain
		/// path.
		/// </summary>
		private void OnTypePanelDivisionTypeChanged(object sender, EventArgs e)
		{
			if (this.entity == null)
			{
				base.CancelUpdateEntities();
			}
			switch (this.typePanel.DivisionType)
			{
			case FireCompartmentDivisionType.Area:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（面積）");
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（面積）");
				return;
			case FireCompartmentDivisionType.Article114:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（114条）");
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（114条）");
				return;
			case FireCompartmentDivisionType.ExoticUsage:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（異種用途）");
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（異種用途）");
				return;
			case FireCompartmentDivisionType.FireSpreadArea:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（延焼エリア）");
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（延焼エリア）");
				return;
			case FireCompartmentDivisionType.Shaft:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（竪穴）");
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（竪穴）");
				return;
			case FireCompartmentDivisionType.Article84:
				break;
			case FireCompartmentDivisionType.HighRise:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（高層）");
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（高層）");
				return;
			case FireCompartmentDivisionType.MainPartition:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（防火上主要な間仕切壁）");
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（防火上主要な間仕切壁）");
				return;
			case FireCompartmentDivisionType.SmokeProof:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防煙区画");
				base.SetLayerInitial("建築\\防火・防煙区画\\防煙区画");
				return;
			case FireCompartmentDivisionType.Exemption31:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防煙区画（31m超排煙免除）");
				base.SetLayerInitial("建築\\防火・防煙区画\\防煙区画（31m超排煙免除）");
				return;
			case FireCompartmentDivisionType.Other:
				base.SetDefaultLayerInfo("建築\\防火・防煙区画\\防火区画（その他）" + this.typePanel.DivisionName);
				base.SetLayerInitial("建築\\防火・防煙区画\\防火区画（その他）");
				return;
			default:
				return;
			}
		}
		/// <summary>
		/// Commits picked points as the given shape; with fewer than two points the command ends
		/// instead. The entity is rebuilt without a cursor point, checked with CheckParameters,
		/// refused when IsCrossArea returns true or when an area has fewer than three points (two
		/// picks in area mode reach this error), and otherwise refreshed and flushed. Picks and the
		/// pending entity are reset afterwards.
		/// </summary>
		private void OnEnterForSelectPoint(FireCompartmentCreate.ModeType modeType)
		{
			if (this.selectPoint.Count > 1)
			{
				this.SetEntity1(null, modeType);
				if (this.entity != null)
				{
					StringCollection stringCollection = new StringCollection();
					bool parametersValid = this.entity.CheckParameters(stringCollection);
					if (parametersValid)
					{
						if (this.entity.IsCrossArea())
						{
							base.CancelUpdateEntities();
							Message.Error("Could not create Fire/Smoke Compartment.");
						}
						else if (modeType == FireCompartmentCreate.ModeType.Floor && this.entity.GetPoints().Count < 3)
						{
							base.CancelUpdateEntities();
							Message.Error("Could not create Fire/Smoke Compartment.");
						}
						else
						{
							this.entity.ReNewFireCompartmentData();
							base.FlushUpdateEntities();
						}
					}
					else
					{
						Message.Error(stringCollection);
						this.CancelUpdateEntities();
					}
				}
				else
				{
					base.CancelUpdateEntities();
					Message.Error("Could not create Fire/Smoke Compartment.");
				}
				this.selectPoint.Clear();
				this.selectPoint.SetBasePoint();
				this.entity = null;
				if (this.infoPanel.DivisionDisplay)
				{
					this.SetWallRubberColor();
					return;
				}
			}
			else
			{
				base.CommandEnd();
			}
		}
		/// <summary>
		/// With no pending chain Enter ends the command; otherwise the chain, already flushed on
		/// each pick, is closed off so the next pick starts a new one.
		/// </summary>
		private void OnEnterForSelectEntity()
		{
			if (this.entity == null)
			{
				base.CommandEnd();
				return;
			}
			this.selectEntity.Clear();
			this.entity = null;
			this.fireCompartmentInfos.Clear();
			if (this.infoPanel.DivisionDisplay)
			{
				this.SetWallRubberColor();
			}
		}
		/// <summary>
		/// Handles each entity pick. Anything but exactly one selected entity clears the selection.
		/// The pick goes to the wall-chain builder or the single-entity builder; on success the
		/// entity is checked for layer and floor, CheckParameters and IsCrossArea, then refreshed
		/// and flushed. Failures report an error and drop the newest wall entry.
		/// </summary>
		private void OnSelectChangedEntityProc()
		{
			this.CancelUpdateEntities();
			if (this.selectEntity.TotalCount != 1)
			{
				if (this.selectEntity.TotalCount != 1)
				{
					this.CancelUpdateEntities();
					this.selectEntity.Clear();
				}
				if (this.infoPanel.DivisionDisplay)
				{
					this.SetWallRubberColor();
				}
				this.SetOperationMessage();
				return;
			}
			// Remembered so a rejected extension can fall back to the chain as last flushed.
			uint datumID = 0u;
			if (this.entity != null)
			{
				datumID = this.entity.ID;
			}
			List<SelectedEntity> totalSelectedEntityList = this.selectEntity.GetTotalSelectedEntityList();
			bool entitySet;
			if (this.modePanel.IsWallType)
			{
				entitySet = this.SetEntityForSelectEntityByWall(totalSelectedEntityList);
			}
			else
			{
				entitySet = this.SetEntityForSelectEntity(totalSelectedEntityList);
			}
			if (entitySet)
			{
				if (this.entity != null)
				{
					if (base.CheckLayerIDAndFloor(this.entity.LayerID, this.entity.BaseFloor) != 0)
					{
						this.CancelUpdateEntities();
						if (this.fireCompartmentInfos.Count > 0)
						{
							int index = this.fireCompartmentInfos.Count - 1;
							this.fireCompartmentInfos.RemoveAt(index);
						}
						// The cancelled update is replaced by the flushed entity found by that
						// remembered ID.
						this.entity = (FireCompartment)base.FindEntity(datumID);
					}
					else
					{
						StringCollection stringCollection = new StringCollection();
						if (this.entity.CheckParameters(stringCollection))
						{
							if (this.entity.IsCrossArea())
							{
								this.CancelUpdateEntities();
								if (this.fireCompartmentInfos.Count > 0)
								{
									this.fireCompartmentInfos.RemoveAt(this.fireCompartmentInfos.Count - 1);
								}
								this.entity = (FireCompartment)base.FindEntity(datumID);
								Message.Error("Could not create Fire/Smoke Compartment.");
							}
							else
							{
								this.entity.ReNewFireCompartmentData();
								base.FlushUpdateEntities();
								// Wall chains keep the entity so the next picked wall extends it;
								// single arcs and floors are finished.
								if (!this.modePanel.IsWallType)
								{
									this.entity = null;
								}
							}
						}
						else
						{
							Message.Error(stringCollection);
							if (this.fireCompartmentInfos.Count > 0)
							{
								int index2 = this.fireCompartmentInfos.Count - 1;
								this.fireCompartmentInfos.RemoveAt(index2);
							}
						}
					}
				}
			}
			else
			{
				Message.Error("Could not create Fire/Smoke Compartment.");
				if (this.fireCompartmentInfos.Count > 0)
				{
					int index3 = this.fireCompartmentInfos.Count - 1;
					this.fireCompartmentInfos.RemoveAt(index3);
				}
			}
			// The selection is cleared after every pick so each new click arrives as a single
			// selection.
			this.selectEntity.Clear();
			if (this.infoPanel.DivisionDisplay)
			{
				this.SetWallRubberColor();
			}
			this.SetOperationMessage();
		}
		/// <summary>
		/// Replaces points with the two wall ends at Z 0; AdjustHeight later sets the real base
		/// height. Always returns true.
		/// </summary>
		private bool CreateLine(Point sPoint, Point ePoint, PointArray points)
		{
			points.Clear();
			points.Add(sPoint);
			points.Add(ePoint);
			points.ZClear(0.0);
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Joins the new wall segment sPoint–ePoint onto the chain in points, working in the XY
		/// plane. A two-point chain uses MargeLineForWallSimple with the pick points of the
		/// previous and current walls; longer chains use MargeLineForWallMultiple. Points on a line
		/// through their neighbours are removed, and points is replaced by the result. On false,
		/// points is left flattened but otherwise as before.
		/// </summary>
		private bool MargeLineForWall(Point sPoint, Point ePoint, FireCompartmentCreate.FireCompartmentInfo selectedEntity1, FireCompartmentCreate.FireCompartmentInfo selectedEntity2, PointArray points)
		{
			for (int i = 0; i < points.Count; i++)
			{
				Point point = points[i];
				Point point2 = points[i];
				Point value = new Point(point2.X, point.Y, 0.0);
				points[i] = value;
			}
			Point point3 = sPoint;
			point3.Z = 0.0;
			Point point4 = ePoint;
			point4.Z = 0.0;
			PointArray pointArray = new PointArray();
			if (points.Count < 3)
			{
				// With a two-point chain this is its single segment.
				Point point5 = points[points.Count - 1];
				Point point6 = points[0];
				Line wall = new Line(point6, point5);
				Line wall2 = new Line(point3, point4);
				if (!this.MargeLineForWallSimple(wall, wall2, selectedEntity1.SelectedPoint, selectedEntity2.SelectedPoint, pointArray))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (!this.MargeLineForWallMultiple(points, point3, point4, selectedEntity2, pointArray))
			{
				GC.KeepAlive(this);
				return false;
			}
			pointArray.RemoveOnLinePoint();
			points.Clear();
			points.Add(pointArray);
			if (points.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Joins two single walls into one open polyline in points. Identical walls fail. Parallel
		/// walls on one line merge into a segment spanning their outer ends; parallel offset walls
		/// are linked by a projected step; non-parallel walls meet at their cross point, keeping
		/// for each wall the part on the clicked side.
		/// </summary>
		private bool MargeLineForWallSimple(Line wall1, Line wall2, Point searchPoint1, Point searchPoint2, PointArray points)
		{
			if ((wall1.S.IsNear(wall2.S) && wall1.E.IsNear(wall2.E)) || (wall1.S.IsNear(wall2.E) && wall1.E.IsNear(wall2.S)))
			{
				GC.KeepAlive(this);
				return false;
			}
			// Collinear case: (0,0)–(10,0) and (8,0)–(15,0) sort along wall1 to 0, 8, 10, 15 and
			// keep (0,0)–(15,0). If near duplicates reduce the set to one point, the join fails.
			if (wall1.Vector.IsParallelXY(wall2.Vector))
			{
				if (wall1.IsSameBorderlineXY(wall2))
				{
					PointArray pointArray = new PointArray();
					pointArray.Add(wall1.S);
					pointArray.Add(wall1.E);
					pointArray.Add(wall2.S);
					pointArray.Add(wall2.E);
					pointArray.Sort(wall1.Vector);
					pointArray.RemoveNearPointXY(false);
					if (pointArray.Count <= 1)
					{
						GC.KeepAlive(this);
						return false;
					}
					points.Clear();
					Point value = pointArray[0];
					points.Add(value);
					Point value2 = pointArray[pointArray.Count - 1];
					points.Add(value2);
				}
				else
				{
					Point point = default(Point);
					PointArray pointArray2 = new PointArray();
					pointArray2.Add(wall1.S);
					pointArray2.Add(wall1.E);
					PointArray pointArray3 = new PointArray();
					pointArray3.Add(wall2.S);
					pointArray3.Add(wall2.E);
					// wall2's ends are ordered along wall1, and point2 is the wall2 end nearest
					// where the user clicked it.
					pointArray3.Sort(wall1.Vector);
					point = searchPoint1.Near(pointArray2.ToArray());
					Point point2 = searchPoint2.Near(pointArray3.ToArray());
					points.Clear();
					// wall1's ends are projected onto wall2's line; which projections fall inside
					// wall2 decides where the step between the parallel walls is drawn.
					Point point3 = wall2.ProjectXY(wall1.S);
					Point point4 = wall2.ProjectXY(wall1.E);
					// Both projections inside wall2: run along wall1, step across at wall1.E, then
					// along wall2 to its clicked end.
					if (wall2.IsOnLineExclusionEdge(point3) && wall2.IsOnLineExclusionEdge(point4))
					{
						points.Add(wall1.S);
						points.Add(wall1.E);
						if (point2.IsNear(pointArray3[0]))
						{
							points.Add(point4);
							Point value3 = pointArray3[0];
							points.Add(value3);
						}
						else
						{
							points.Add(point4);
							Point value4 = pointArray3[1];
							points.Add(value4);
						}
					}
					else if (wall2.IsOnLineExclusionEdge(point3))
					{
						if (point2.IsNear(pointArray3[0]))
						{
							Point value5 = pointArray3[0];
							points.Add(value5);
							points.Add(point3);
						}
						else
						{
							Point value6 = pointArray3[1];
							points.Add(value6);
							points.Add(point3);
						}
						points.Add(wall1.S);
						points.Add(wall1.E);
					}
					else if (wall2.IsOnLineExclusionEdge(point4))
					{
						points.Add(wall1.S);
						points.Add(wall1.E);
						if (point2.IsNear(pointArray3[0]))
						{
							points.Add(point4);
							Point value7 = pointArray3[0];
							points.Add(value7);
						}
						else
						{
							points.Add(point4);
							Point value8 = pointArray3[1];
							points.Add(value8);
						}
					}
					else
					{
						// Neither end of wall1 projects onto wall2: the walls do not overlap along
						// their length. The valvavan product tells whether wall2 lies ahead of wall1.E
						// (>= 0) or behind wall1.S, and the chain is built from that side.
						Point point5 = pointArray3[0] - wall1.E;
						Point a = point5.UnitVector();
						if (Point.Valvavan(wall1.Vector, a) >= 0.0)
						{
							Point value9 = pointArray3[1];
							points.Add(value9);
							Point value10 = wall2.ProjectXY(wall1.E);
							points.Add(value10);
							points.Add(wall1.E);
							points.Add(wall1.S);
						}
						else
						{
							Point value11 = pointArray3[0];
							points.Add(value11);
							Point value12 = wall2.ProjectXY(wall1.S);
							points.Add(value12);
							points.Add(wall1.S);
							points.Add(wall1.E);
						}
					}
				}
			}
			else
			{
				// Non-parallel walls become two legs of a corner at their cross point, and the
				// join fails when no cross point is found. Wall1 (0,0)–(10,0) and wall2
				// (10,0)–(10,5) meet at (10,0), which is wall1.E, so the farther end (0,0) is kept
				// and the result is (0,0), (10,0), (10,5).
				Point point6 = default(Point);
				if (!wall1.GetCrossPointXY(wall2, ref point6))
				{
					GC.KeepAlive(this);
					return false;
				}
				PointArray pointArray4 = new PointArray();
				pointArray4.Add(wall1.S);
				pointArray4.Add(wall1.E);
				PointArray pointArray5 = new PointArray();
				pointArray5.Add(wall2.S);
				pointArray5.Add(wall2.E);
				points.Clear();
				// When the cross point lies strictly inside wall1, the sign of Point.Valvavan
				// between the direction to wall1.S and the direction to the click picks the end to
				// keep, cutting off the part beyond the crossing; otherwise the end farther from
				// the cross point is kept.
				if (wall1.IsOnLine(point6) && !point6.IsNear(wall1.S) && !point6.IsNear(wall1.E))
				{
					Point point7 = searchPoint1 - point6;
					if (Point.Valvavan(wall1.S - point6, point7) > 0.0)
					{
						points.Add(wall1.S);
					}
					else
					{
						points.Add(wall1.E);
					}
					points.Add(point6);
				}
				else
				{
					if (point6.Distance(wall1.S) < point6.Distance(wall1.E))
					{
						points.Add(wall1.E);
					}
					else
					{
						points.Add(wall1.S);
					}
					points.Add(point6);
				}
				// Same choice for wall2 using searchPoint2. The endpoint test here compares
				// against wall2's ends.
				if (wall2.IsOnLine(point6) && !point6.IsNear(wall2.S) && !point6.IsNear(wall2.E))
				{
					Point point8 = searchPoint2 - point6;
					if (Point.Valvavan(wall2.S - point6, point8) > 0.0)
					{
						points.Add(wall2.S);
					}
					else
					{
						points.Add(wall2.E);
					}
				}
				else if (point6.Distance(wall2.S) < point6.Distance(wall2.E))
				{
					points.Add(wall2.E);
				}
				else
				{
					points.Add(wall2.S);
				}
			}
			points.RemoveOnLinePoint();
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Extends a chain of three or more points with a new wall. margePoints starts as a copy of
		/// the chain, and GetMargeLine cuts the wall at its meetings with the chain and keeps the
		/// clicked piece. A piece repeating an existing segment is refused. The piece is attached
		/// at the first or the last segment, and the result fails if two of its checked segments
		/// cross.
		/// </summary>
		private bool MargeLineForWallMultiple(PointArray points, Point wallStartPoint, Point wallEndPoint, FireCompartmentCreate.FireCompartmentInfo searchPoint, PointArray margePoints)
		{
			margePoints.Add(points);
			Line line = new Line(points[0], points[1]);
			Line line2 = new Line(points[points.Count - 2], points[points.Count - 1]);
			Line line3 = new Line(wallStartPoint, wallEndPoint);
			Line margeLine = this.GetMargeLine(margePoints, line, line2, line3, searchPoint);
			if (margeLine.IsEmpty)
			{
				GC.KeepAlive(this);
				return false;
			}
			// A piece equal to an existing segment, in either direction, would add nothing and is
			// refused.
			for (int pointIndex = 0; pointIndex < points.Count - 1; pointIndex++)
			{
				Line segment = new Line(points[pointIndex], points[pointIndex + 1]);
				if (margeLine.S.IsNear(segment.S) && margeLine.E.IsNear(segment.E))
				{
					return false;
				}
				segment.Swap();
				if (margeLine.S.IsNear(segment.S) && margeLine.E.IsNear(segment.E))
				{
					return false;
				}
			}
			// Where to attach: a piece collinear with and touching the first segment goes to the
			// front, one collinear with and touching the last goes to the end; otherwise a piece
			// actually crossing just one end segment goes there, and a tie is broken by whether
			// the chain's first start or last end is nearer the click.
			bool check = false;
			bool check2 = false;
			bool margeFirstLine;
			bool isSameFirstLine = line.IsSameBorderlineXY(margeLine);
			if (isSameFirstLine && (line.S.IsNear(margeLine.S) || line.S.IsNear(margeLine.E) || line.E.IsNear(margeLine.S) || line.E.IsNear(margeLine.E)))
			{
				margeFirstLine = true;
			}
			else if (!isSameFirstLine && line2.IsSameBorderlineXY(margeLine) && (line2.S.IsNear(margeLine.S) || line2.S.IsNear(margeLine.E) || line2.E.IsNear(margeLine.S) || line2.E.IsNear(margeLine.E)))
			{
				margeFirstLine = false;
			}
			else
			{
				Point point = default(Point);
				if (line.GetCrossPointXY(margeLine, ref point) && line.IsOnLineXY(point) && margeLine.IsOnLineXY(point))
				{
					check = true;
				}
				Point point2 = default(Point);
				if (line2.GetCrossPointXY(margeLine, ref point2) && line2.IsOnLineXY(point2) && margeLine.IsOnLineXY(point2))
				{
					check2 = true;
				}
				if (check != check2)
				{
					margeFirstLine = check;
				}
				else
				{
					PointArray pointArray = new PointArray();
					pointArray.Add(line.S);
					pointArray.Add(line2.E);
					Point point3 = searchPoint.SelectedPoint.Near(pointArray.ToArray());
					margeFirstLine = point3.IsNearXY(line.S);
				}
			}
			if (margeFirstLine)
			{
				if (!this.MargeLineForWallMultipleForFirstLine(line, line2, margeLine, searchPoint.SelectedPoint, margePoints))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else if (!this.MargeLineForWallMultipleForLastLine(line, line2, margeLine, searchPoint.SelectedPoint, margePoints))
			{
				GC.KeepAlive(this);
				return false;
			}
			// Crossing check over segments formed from point pairs 0–1, 2–3 and so on; any
			// crossing fails the join.
			for (int i = 0; i < margePoints.Count; i += 2)
			{
				int nextIndex = i + 1;
				if (nextIndex >= margePoints.Count)
				{
					break;
				}
				Line line4 = new Line(margePoints[i], margePoints[nextIndex]);
				int j = 0;
				while (j < margePoints.Count)
				{
					if (i != j)
					{
						if (j + 1 >= margePoints.Count)
						{
							break;
						}
						if (line4.IsCrossOverLine(new Line(margePoints[j], margePoints[j + 1])))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
					j += 2;
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Splits wallLine where it meets the chain in margePoints and returns the piece holding
		/// the click projected onto the wall. Collinear chain segments contribute both ends. When
		/// there are as many wall entries as chain points, a crossing counts if the picked
		/// entities' bounding boxes overlap and the point lies on either line; otherwise it must
		/// lie on both. Cut points are sorted along the wall and turned into consecutive pieces
		/// from wallLine.S to wallLine.E.
		/// </summary>
		private Line GetMargeLine(PointArray margePoints, Line firstLine, Line lastLine, Line wallLine, FireCompartmentCreate.FireCompartmentInfo searchPoint)
		{
			List<Line> list = new List<Line>();
			PointArray pointArray = new PointArray();
			for (int i = 0; i < margePoints.Count; i++)
			{
				if (i + 1 > margePoints.Count - 1)
				{
					break;
				}
				Point value = margePoints[i];
				Point value2 = margePoints[i + 1];
				Line line = new Line(value, value2);
				if (wallLine.IsSameBorderlineXY(line))
				{
					pointArray.Add(line.S);
					pointArray.Add(line.E);
				}
				else if (this.fireCompartmentInfos.Count == margePoints.Count)
				{
					Box boundingBox = this.fireCompartmentInfos[i].SelectedEntity.GetBoundingBox();
					Box boundingBox2 = searchPoint.SelectedEntity.GetBoundingBox();
					if (boundingBox.IsOverlap(boundingBox2))
					{
						Point point = default(Point);
						wallLine.GetCrossPointXY(line, ref point);
						if (wallLine.IsOnLineXY(point) || line.IsOnLineXY(point))
						{
							pointArray.Add(point);
						}
					}
				}
				else
				{
					Point point = default(Point);
					if (wallLine.GetCrossPointXY(line, ref point))
					{
						if (wallLine.IsOnLineXY(point) && line.IsOnLineXY(point))
						{
							pointArray.Add(point);
						}
					}
				}
			}
			pointArray.Sort(wallLine.Vector);
			if (pointArray.Count > 0)
			{
				Point value3 = pointArray[0];
				if (!wallLine.S.IsNearXY(value3))
				{
					Point value4 = pointArray[0];
					Line item = new Line(wallLine.S, value4);
					list.Add(item);
				}
			}
			for (int j = 0; j < pointArray.Count; j++)
			{
				if (j + 1 >= pointArray.Count)
				{
					break;
				}
				Point value5 = pointArray[j + 1];
				Point value6 = pointArray[j];
				Line item2 = new Line(value6, value5);
				list.Add(item2);
			}
			if (pointArray.Count > 0)
			{
				Point value7 = pointArray[pointArray.Count - 1];
				if (!wallLine.E.IsNearXY(value7))
				{
					Point value8 = pointArray[pointArray.Count - 1];
					Line item3 = new Line(value8, wallLine.E);
					list.Add(item3);
				}
			}
			// No cut points leaves the whole wall as the only piece.
			if (list.Count == 0)
			{
				list.Add(wallLine);
			}
			// A wall (0,0)–(10,0) cut at x=4 gives pieces 0–4 and 4–10, and a click projecting to
			// x=7 selects 4–10. A projection outside every piece takes the first or last piece, by
			// which wall end it is nearer.
			Point point2 = wallLine.ProjectXY(searchPoint.SelectedPoint);
			for (int k = 0; k < list.Count; k++)
			{
				Line line2 = list[k];
				if (line2.IsOnLineXY(point2))
				{
					Line result = list[k];
					GC.KeepAlive(this);
					return result;
				}
			}
			Point point3 = point2.Near(new Point[]
			{
				wallLine.S,
				wallLine.E
			});
			if (point3.IsNear(wallLine.S))
			{
				Line result2 = list[0];
				GC.KeepAlive(this);
				return result2;
			}
			Line result3 = list[list.Count - 1];
			GC.KeepAlive(this);
			return result3;
		}
		/// <summary>
		/// Attaches margeLine before the chain's first segment (firstLine), editing points from
		/// index 0. Collinear pieces extend or replace the first point; parallel offset pieces are
		/// linked by projecting firstLine.S onto them; crossing pieces replace the first point with
		/// the cross point and add one more point.
		/// </summary>
		private bool MargeLineForWallMultipleForFirstLine(Line firstLine, Line lastLine, Line margeLine, Point searchPoint, PointArray points)
		{
			if (firstLine.IsSameBorderlineXY(margeLine))
			{
				PointArray pointArray = new PointArray();
				pointArray.Add(margeLine.S);
				pointArray.Add(margeLine.E);
				if (firstLine.E.Near(pointArray.ToArray()).IsNearXY(margeLine.S))
				{
					if ((-firstLine.Vector).IsNearXY((margeLine.E - firstLine.E).UnitVector()))
					{
						PointArray pointArray2 = new PointArray();
						pointArray2.Add(firstLine.S);
						pointArray2.Add(firstLine.E);
						pointArray2.Add(margeLine.S);
						pointArray2.Add(margeLine.E);
						pointArray2.Sort(firstLine.Vector);
						points.RemoveAt(0);
						for (int i = 0; i < pointArray2.Count; i++)
						{
							if (pointArray2[i].IsNearXY(firstLine.E))
							{
								break;
							}
							points.Insert(0, pointArray2[i]);
						}
					}
					else
					{
						// The first point is replaced by the piece's two ends, inserted so the end
						// nearer firstLine.E sits next to the rest of the chain; inserting at
						// index 0 twice puts the second inserted point first.
						points.RemoveAt(0);
						PointArray pointArray3 = new PointArray();
						pointArray3.Add(margeLine.S);
						pointArray3.Add(margeLine.E);
						if (firstLine.E.Near(pointArray3.ToArray()).IsNearXY(margeLine.S))
						{
							points.Insert(0, margeLine.S);
							points.Insert(0, margeLine.E);
						}
						else
						{
							points.Insert(0, margeLine.E);
							points.Insert(0, margeLine.S);
						}
					}
				}
				else if ((-firstLine.Vector).IsNearXY((margeLine.S - firstLine.E).UnitVector()))
				{
					PointArray pointArray4 = new PointArray();
					pointArray4.Add(firstLine.S);
					pointArray4.Add(firstLine.E);
					pointArray4.Add(margeLine.S);
					pointArray4.Add(margeLine.E);
					pointArray4.Sort(firstLine.Vector);
					points.RemoveAt(0);
					for (int j = 0; j < pointArray4.Count; j++)
					{
						if (pointArray4[j].IsNearXY(firstLine.E))
						{
							break;
						}
						points.Insert(0, pointArray4[j]);
					}
				}
				else
				{
					points.RemoveAt(0);
					PointArray pointArray5 = new PointArray();
					pointArray5.Add(margeLine.S);
					pointArray5.Add(margeLine.E);
					if (firstLine.E.Near(pointArray5.ToArray()).IsNearXY(margeLine.S))
					{
						points.Insert(0, margeLine.S);
						points.Insert(0, margeLine.E);
					}
					else
					{
						points.Insert(0, margeLine.E);
						points.Insert(0, margeLine.S);
					}
				}
			}
			else if (firstLine.Vector.IsParallel(margeLine.Vector))
			{
				PointArray pointArray6 = new PointArray();
				pointArray6.Add(margeLine.S);
				pointArray6.Add(margeLine.E);
				pointArray6.Sort(firstLine.Vector);
				Point value = pointArray6[0];
				margeLine.S = value;
				Point value2 = pointArray6[1];
				margeLine.E = value2;
				Point pnt = firstLine.ProjectXY(margeLine.S);
				Point pnt2 = firstLine.ProjectXY(margeLine.E);
				if (firstLine.IsOnLineXY(pnt) && firstLine.IsOnLineXY(pnt2))
				{
					Point value3 = margeLine.ProjectXY(firstLine.S);
					points.Insert(0, value3);
					points.Insert(0, margeLine.S);
					points.Insert(0, margeLine.E);
				}
				else if (firstLine.IsOnLineXY(pnt))
				{
					Point pnt3 = margeLine.ProjectXY(firstLine.S);
					Point pnt4 = margeLine.ProjectXY(searchPoint);
					if (new Line(margeLine.S, pnt3).IsOnLineXY(pnt4))
					{
						points.Insert(0, pnt3);
						points.Insert(0, margeLine.S);
					}
					else
					{
						points.Insert(0, pnt3);
						points.Insert(0, margeLine.E);
					}
				}
				else if (firstLine.IsOnLineXY(pnt2))
				{
					Point value4 = margeLine.ProjectXY(firstLine.S);
					points.Insert(0, value4);
					points.Insert(0, margeLine.S);
					points.Insert(0, margeLine.E);
				}
				else
				{
					Point pnt5 = margeLine.ProjectXY(firstLine.S);
					Point pnt6 = margeLine.ProjectXY(searchPoint);
					if (new Line(margeLine.S, pnt5).IsOnLineXY(pnt6))
					{
						points.Insert(0, pnt5);
						points.Insert(0, margeLine.S);
					}
					else
					{
						points.Insert(0, pnt5);
						points.Insert(0, margeLine.E);
					}
				}
			}
			else
			{
				// Crossing piece: fails when no cross point exists; the first point is then
				// replaced by the cross point.
				Point value5 = default(Point);
				if (!firstLine.GetCrossPointXY(margeLine, ref value5))
				{
					GC.KeepAlive(this);
					return false;
				}
				// With the cross point on the piece, the added point is where lastLine crosses the
				// piece, closing the outline, when the click lies between the two crossings;
				// otherwise it is the piece end on the click's side.
				if (margeLine.IsOnLineXY(value5))
				{
					points.RemoveAt(0);
					points.Insert(0, value5);
					Point pnt7 = margeLine.ProjectXY(searchPoint);
					if (new Line(margeLine.S, value5).IsOnLineXY(pnt7))
					{
						Point value6 = default(Point);
						if (lastLine.GetCrossPointXY(margeLine, ref value6) && margeLine.IsOnLineXY(value6))
						{
							Point pnt8 = margeLine.ProjectXY(searchPoint);
							if (new Line(value5, value6).IsOnLineXY(pnt8))
							{
								points.Insert(0, value6);
							}
							else
							{
								points.Insert(0, margeLine.S);
							}
						}
						else
						{
							points.Insert(0, margeLine.S);
						}
					}
					else
					{
						Point value7 = default(Point);
						if (lastLine.GetCrossPointXY(margeLine, ref value7) && margeLine.IsOnLineXY(value7))
						{
							Point pnt9 = margeLine.ProjectXY(searchPoint);
							if (new Line(value5, value7).IsOnLineXY(pnt9))
							{
								points.Insert(0, value7);
							}
							else
							{
								points.Insert(0, margeLine.E);
							}
						}
						else
						{
							points.Insert(0, margeLine.E);
						}
					}
				}
				else
				{
					// With the cross point beyond the piece, the piece end farther from the cross
					// point is added, again replaced by lastLine's crossing when the click lies
					// between the two crossings.
					points.RemoveAt(0);
					points.Insert(0, value5);
					PointArray pointArray7 = new PointArray();
					pointArray7.Add(margeLine.S);
					pointArray7.Add(margeLine.E);
					if (value5.Near(pointArray7.ToArray()).IsNearXY(margeLine.S))
					{
						Point value8 = default(Point);
						if (lastLine.GetCrossPointXY(margeLine, ref value8) && margeLine.IsOnLineXY(value8))
						{
							Point pnt10 = margeLine.ProjectXY(searchPoint);
							if (new Line(value5, value8).IsOnLineXY(pnt10))
							{
								points.Insert(0, value8);
							}
							else
							{
								points.Insert(0, margeLine.E);
							}
						}
						else
						{
							points.Insert(0, margeLine.E);
						}
					}
					else
					{
						Point value9 = default(Point);
						if (lastLine.GetCrossPointXY(margeLine, ref value9) && margeLine.IsOnLineXY(value9))
						{
							Point pnt11 = margeLine.ProjectXY(searchPoint);
							if (new Line(value5, value9).IsOnLineXY(pnt11))
							{
								points.Insert(0, value9);
							}
							else
							{
								points.Insert(0, margeLine.S);
							}
						}
						else
						{
							points.Insert(0, margeLine.S);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Counterpart of MargeLineForWallMultipleForFirstLine for the last segment: points are
		/// removed from and appended at the end instead of inserted at index 0, and firstLine plays
		/// the closing role that lastLine plays there.
		/// </summary>
		private bool MargeLineForWallMultipleForLastLine(Line firstLine, Line lastLine, Line margeLine, Point searchPoint, PointArray points)
		{
			if (lastLine.IsSameBorderlineXY(margeLine))
			{
				PointArray pointArray = new PointArray();
				pointArray.Add(margeLine.S);
				pointArray.Add(margeLine.E);
				if (lastLine.S.Near(pointArray.ToArray()).IsNearXY(margeLine.S))
				{
					if ((-lastLine.Vector).IsNearXY((margeLine.E - lastLine.S).UnitVector()))
					{
						PointArray pointArray2 = new PointArray();
						pointArray2.Add(lastLine.S);
						pointArray2.Add(lastLine.E);
						pointArray2.Add(margeLine.S);
						pointArray2.Add(margeLine.E);
						pointArray2.Sort(lastLine.Vector);
						points.RemoveAt(points.Count - 1);
						for (int i = 0; i < pointArray2.Count; i++)
						{
							if (pointArray2[i].IsNearXY(lastLine.S))
							{
								break;
							}
							points.Add(pointArray2[i]);
						}
					}
					else
					{
						points.RemoveAt(points.Count - 1);
						PointArray pointArray3 = new PointArray();
						pointArray3.Add(margeLine.S);
						pointArray3.Add(margeLine.E);
						if (lastLine.S.Near(pointArray3.ToArray()).IsNearXY(margeLine.S))
						{
							points.Add(margeLine.S);
							points.Add(margeLine.E);
						}
						else
						{
							points.Add(margeLine.E);
							points.Add(margeLine.S);
						}
					}
				}
				else if ((-lastLine.Vector).IsNearXY((margeLine.S - lastLine.S).UnitVector()))
				{
					PointArray pointArray4 = new PointArray();
					pointArray4.Add(lastLine.S);
					pointArray4.Add(lastLine.E);
					pointArray4.Add(margeLine.S);
					pointArray4.Add(margeLine.E);
					pointArray4.Sort(lastLine.Vector);
					points.RemoveAt(points.Count - 1);
					for (int j = 0; j < pointArray4.Count; j++)
					{
						if (pointArray4[j].IsNearXY(lastLine.S))
						{
							break;
						}
						points.Add(pointArray4[j]);
					}
				}
				else
				{
					points.RemoveAt(points.Count - 1);
					PointArray pointArray5 = new PointArray();
					pointArray5.Add(margeLine.S);
					pointArray5.Add(margeLine.E);
					if (lastLine.S.Near(pointArray5.ToArray()).IsNearXY(margeLine.S))
					{
						points.Add(margeLine.S);
						points.Add(margeLine.E);
					}
					else
					{
						points.Add(margeLine.E);
						points.Add(margeLine.S);
					}
				}
			}
			else if (lastLine.Vector.IsParallel(margeLine.Vector))
			{
				PointArray pointArray6 = new PointArray();
				pointArray6.Add(margeLine.S);
				pointArray6.Add(margeLine.E);
				pointArray6.Sort(lastLine.Vector);
				Point value = pointArray6[0];
				margeLine.S = value;
				Point value2 = pointArray6[1];
				margeLine.E = value2;
				Point pnt = lastLine.ProjectXY(margeLine.S);
				Point pnt2 = lastLine.ProjectXY(margeLine.E);
				if (lastLine.IsOnLineXY(pnt) && lastLine.IsOnLineXY(pnt2))
				{
					Point value3 = margeLine.ProjectXY(lastLine.E);
					points.Add(value3);
					points.Add(margeLine.E);
					points.Add(margeLine.S);
				}
				else if (lastLine.IsOnLineXY(pnt))
				{
					Point pnt3 = margeLine.ProjectXY(lastLine.E);
					Point pnt4 = margeLine.ProjectXY(searchPoint);
					if (new Line(margeLine.S, pnt3).IsOnLineXY(pnt4))
					{
						points.Add(pnt3);
						points.Add(margeLine.S);
					}
					else
					{
						points.Add(pnt3);
						points.Add(margeLine.E);
					}
				}
				else if (lastLine.IsOnLineXY(pnt2))
				{
					Point value4 = margeLine.ProjectXY(lastLine.E);
					points.Add(value4);
					points.Add(margeLine.E);
					points.Add(margeLine.S);
				}
				else
				{
					Point pnt5 = margeLine.ProjectXY(lastLine.E);
					Point pnt6 = margeLine.ProjectXY(searchPoint);
					if (new Line(margeLine.S, pnt5).IsOnLineXY(pnt6))
					{
						points.Add(pnt5);
						points.Add(margeLine.S);
					}
					else
					{
						points.Add(pnt5);
						points.Add(margeLine.E);
					}
				}
			}
			else
			{
				Point value5 = default(Point);
				if (!lastLine.GetCrossPointXY(margeLine, ref value5))
				{
					GC.KeepAlive(this);
					return false;
				}
				// Crossing piece: the chain's last point is replaced by the cross point, then one
				// more point is appended, with firstLine's crossing closing the outline when the
				// click lies between the two crossings.
				if (margeLine.IsOnLineXY(value5))
				{
					points.RemoveAt(points.Count - 1);
					points.Add(value5);
					Point pnt7 = margeLine.ProjectXY(searchPoint);
					if (new Line(margeLine.S, value5).IsOnLineXY(pnt7))
					{
						Point value6 = default(Point);
						if (firstLine.GetCrossPointXY(margeLine, ref value6) && margeLine.IsOnLineXY(value6))
						{
							Point pnt8 = margeLine.ProjectXY(searchPoint);
							if (new Line(value5, value6).IsOnLineXY(pnt8))
							{
								points.Add(value6);
							}
							else
							{
								points.Add(margeLine.S);
							}
						}
						else
						{
							points.Add(margeLine.S);
						}
					}
					else
					{
						Point value7 = default(Point);
						if (firstLine.GetCrossPointXY(margeLine, ref value7) && margeLine.IsOnLineXY(value7))
						{
							Point pnt9 = margeLine.ProjectXY(searchPoint);
							if (new Line(value5, value7).IsOnLineXY(pnt9))
							{
								points.Add(value7);
							}
							else
							{
								points.Add(margeLine.E);
							}
						}
						else
						{
							points.Add(margeLine.E);
						}
					}
				}
				else
				{
					points.RemoveAt(points.Count - 1);
					points.Add(value5);
					PointArray pointArray7 = new PointArray();
					pointArray7.Add(margeLine.S);
					pointArray7.Add(margeLine.E);
					if (value5.Near(pointArray7.ToArray()).IsNearXY(margeLine.S))
					{
						Point value8 = default(Point);
						if (firstLine.GetCrossPointXY(margeLine, ref value8) && margeLine.IsOnLineXY(value8))
						{
							Point pnt10 = margeLine.ProjectXY(searchPoint);
							if (new Line(value5, value8).IsOnLineXY(pnt10))
							{
								points.Add(value8);
							}
							else
							{
								points.Add(margeLine.E);
							}
						}
						else
						{
							points.Add(margeLine.E);
						}
					}
					else
					{
						Point value9 = default(Point);
						if (firstLine.GetCrossPointXY(margeLine, ref value9) && margeLine.IsOnLineXY(value9))
						{
							Point pnt11 = margeLine.ProjectXY(searchPoint);
							if (new Line(value5, value9).IsOnLineXY(pnt11))
							{
								points.Add(value9);
							}
							else
							{
								points.Add(margeLine.S);
							}
						}
						else
						{
							points.Add(margeLine.S);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Sets every point's Z to the chain's base height, lowered to the wall's base Z when the
		/// wall sits lower: a chain base of 3000 and a wall base of 0 give 0, while a wall base of
		/// 6000 keeps 3000. topHeight is raised, rounded, to the wall's top (wallPoint + wallNormal
		/// × wallDepth) when that is higher, and never lowered.
		/// </summary>
		private void AdjustHeight(Point wallPoint, Point wallNormal, double wallDepth, double bottomHeight, PointArray points, ref double topHeight)
		{
			double z = wallPoint.Z;
			if (bottomHeight > z && !Calc.IsNearValue(bottomHeight, z))
			{
				bottomHeight = z;
			}
			for (int i = 0; i < points.Count; i++)
			{
				Point point = points[i];
				Point point2 = points[i];
				Point value = new Point(point2.X, point.Y, bottomHeight);
				points[i] = value;
			}
			double oldTopHeight = topHeight;
			Point point3 = wallNormal * wallDepth;
			Point point4 = wallPoint + point3;
			double z2 = point4.Z;
			if (oldTopHeight < z2 && !Calc.IsNearValue(oldTopHeight, z2))
			{
				topHeight = Calc.Round(z2);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// First-wall variant: the points take the wall's base Z directly, and topHeight is raised
		/// to the wall's top as in the other overload.
		/// </summary>
		private void AdjustHeight(Point wallPoint, Point wallNormal, double wallDepth, PointArray points, ref double topHeight)
		{
			double z = wallPoint.Z;
			for (int i = 0; i < points.Count; i++)
			{
				Point point = points[i];
				Point point2 = points[i];
				Point value = new Point(point2.X, point.Y, z);
				points[i] = value;
			}
			double oldTopHeight = topHeight;
			Point point3 = wallNormal * wallDepth;
			Point point4 = wallPoint + point3;
			double z2 = point4.Z;
			if (oldTopHeight < z2 && !Calc.IsNearValue(oldTopHeight, z2))
			{
				topHeight = Calc.Round(z2);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Projects point onto a guide line through the midpoint of the first two picks, directed
		/// by Point.Cross of the chord direction and the pick normal, so the arc preview's third
		/// point is measured across the chord. Needs at least two picked points.
		/// </summary>
		private Point GetProjectPoint(SelectedPoint movePoint, Point point)
		{
			Point value = this.selectPoint[1].Point;
			Point point2 = this.selectPoint[0].Point - value;
			Point a = point2.UnitVector();
			Point normal = movePoint.Normal;
			Point a2 = Point.Cross(a, normal);
			Line line = default(Line);
			Point value2 = this.selectPoint[1].Point;
			Point value3 = (this.selectPoint[0].Point + value2) / 2.0;
			line.S = value3;
			Point point3 = a2 * 1.0;
			Point value4 = line.S + point3;
			line.E = value4;
			Point result = line.Project(point);
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// Adds a double-mark point to the preview; with a viewport the model point p is converted
		/// to paper coordinates, otherwise the cursor's own point is used instead of p.
		/// </summary>
		private void AddRubberPoint(SelectedPoint sp, Point p)
		{
			ValleLia.Primitives.Point point = new ValleLia.Primitives.Point();
			point.PenColor = 7;
			point.PenPattern = 1;
			point.PenWidth = 1;
			point.Type = PointMark.Type.Double;
			if (sp.Viewport != null)
			{
				Point value = sp.Viewport.PointToPaper(p);
				point.Location = value;
			}
			else
			{
				point.Location = sp.Point;
			}
			this.rubberItem.Add(point);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Adds a dashed line (pattern 2) to the preview, converted to paper coordinates when the
		/// cursor has a viewport.
		/// </summary>
		private void AddRubberLine(SelectedPoint sp, Point p1, Point p2)
		{
			ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
			line.PenColor = 7;
			line.PenPattern = 2;
			line.PenWidth = 1;
			if (sp.Viewport != null)
			{
				Point value = sp.Viewport.PointToPaper(p1);
				line.Shape.S = value;
				Point value2 = sp.Viewport.PointToPaper(p2);
				line.Shape.E = value2;
			}
			else
			{
				line.Shape.S = p1;
				line.Shape.E = p2;
			}
			this.rubberItem.Add(line);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Collects the external ID and entity ID of every entity flagged
		/// EnableEntityFireCompartment, first in this drawing and then in each external reference
		/// database, for the division highlight.
		/// </summary>
		private EntityKeys GetWallAndFloorEntityofDrawing()
		{
			EntityKeys entityKeys = new EntityKeys();
			IEnumerator enumerator = (base.FindEntities()).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Entity entity = ((DbEntity)enumerator.Current) as Entity;
					if (entity != null)
					{
						if (entity.EnableEntityFireCompartment)
						{
							entityKeys.Add(entity.ExternalID, entity.ID);
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			if (base.Database.ExternalReferenceDatabases != null)
			{
				IEnumerator enumerator2 = (base.Database.ExternalReferenceDatabases).GetEnumerator();
				try
				{
					while (enumerator2.MoveNext())
					{
						IEnumerator enumerator3 = (((ExternalReferenceDatabases.Item)enumerator2.Current).Database.FindEntities()).GetEnumerator();
						try
						{
							while (enumerator3.MoveNext())
							{
								DbEntity dbEntity = (DbEntity)enumerator3.Current;
								Entity entity2 = dbEntity as Entity;
								if (entity2 != null)
								{
									if (entity2.EnableEntityFireCompartment)
									{
										entityKeys.Add(entity2.ExternalID, entity2.ID);
									}
								}
							}
						}
						finally
						{
							IDisposable disposable2 = enumerator3 as IDisposable;
							if (disposable2 != null)
							{
								disposable2.Dispose();
							}
						}
					}
				}
				finally
				{
					IDisposable disposable3 = enumerator2 as IDisposable;
					if (disposable3 != null)
					{
						disposable3.Dispose();
					}
				}
			}
			GC.KeepAlive(this);
			return entityKeys;
		}
		/// <summary>
		/// Applies or removes the highlight according to the info panel's division display setting.
		/// </summary>
		private void SetFireCompartmentRubberColor()
		{
			if (this.infoPanel.DivisionDisplay)
			{
				this.SetWallRubberColor();
				return;
			}
			this.ClearWallRubberColor();
		}
		/// <summary>
		/// Division display: marks the walls and floors that can bound a fire compartment
		/// (wallEntities) in the rubber fix colour; ClearWallRubberColor takes the colour off again.
		/// </summary>
		private void SetWallRubberColor()
		{
			// Resetting first takes the colour off entities coloured by an earlier call before the
			// current list is applied.
			this.Document.ReSetEntityFixColor();
			if (this.wallEntities != null)
			{
				foreach (EntityKey key in this.wallEntities)
				{
					this.Document.SetEntityFixColor(key.ExternalID, key.EntityID, (short)EntityColor.NODE_COLOR_AT_RUBBER);
				}
			}
			base.SetRedrawLayout();
		}
		private void ClearWallRubberColor()
		{
			this.Document.ReSetEntityFixColor();
			base.SetRedrawLayout();
		}
		/// <summary>
		/// Shape being built; None is used by OnModePanelParamChanged when no entity is pending, so
		/// nothing is committed.
		/// </summary>
		public enum ModeType
		{
			None,
			Wall,
			ArcWall,
			Floor
		}

		/// <summary>
		/// One picked wall in wall entity mode: the entity and its model-space pick point, used to
		/// choose sides when joining; starts as Point.Empty and null.
		/// </summary>
		public class FireCompartmentInfo
		{
			public ValleLia.Math.Point SelectedPoint;
			public DbEntity SelectedEntity;
			public FireCompartmentInfo()
			{
				Point empty = Point.Empty;
				this.SelectedPoint = empty;
				this.SelectedEntity = null;
			}
		}

		/// <summary>
		/// Ordered list of picked walls; entry i is joined on at step i when
		/// SetEntityForSelectEntityByWall rebuilds the chain.
		/// </summary>
		public class FireCompartmentInfos : List<FireCompartmentCreate.FireCompartmentInfo>
		{
			public FireCompartmentInfos()
			{
			}
		}
	}
}
