/*
 * Places vertical runs of pipe, duct or electrical route material. Each clicked point becomes a
 * two-point container spanning a lower and an upper height, taken from the floor panel or the
 * height panel. OnInitialize turns the fourth command token into materialMode and builds the
 * panels. OnMovePoint previews a run through SetRoute, and OnSelectChangedPoint commits it with
 * FlushUpdateEntities, stores per-layer settings and pushes the point onto backPointArray for
 * OnBack. routeEntity and cmdSelectedPoint hold the latest preview for the context panel and the
 * location trackers, and rotateMatrix is kept per material mode in temporary parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Point-driven creation command: while SelectItem is selectPoint, every mouse move rebuilds a
	/// preview run. Setting SelectItem to null switches to location-tracker mode, and the handlers
	/// that see null SelectItem restore point selection with ClearTracker first.
	/// </summary>
	public class VerticalPipingCreate : FacilityCommand
	{
		#region プライベートメンバ変数
		/// <summary>
		/// Point selector used as SelectItem; its base point always follows the last entry of
		/// backPointArray, or is reset when that array is empty.
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// Size, parts subset, wiring material and single/double panel; most size reads in
		/// SetRoute, GetSize and IsSingle go through it, so it must exist before any preview is
		/// built.
		/// </summary>
		private PipingCreatePanel panel;

		/// <summary>
		/// Gives heights, floor names and the shaft flag when floorPanel is null; in plan mode for
		/// modes 0 and 1 it is only an invisible panel, but SetReferenceParameter still writes
		/// floor names and heights into it.
		/// </summary>
		private VerticalPipingCreateHeightPanel heightPanel;

		private PipingCreateDisplayPanel displayPanel;

		/// <summary>
		/// Created only in plan mode for modes 0 and 1; whenever it is non-null it takes precedence
		/// over heightPanel for heights, base floor name and shaft flag in every method that reads
		/// them.
		/// </summary>
		private VerticalPipingCreateFloorPanel floorPanel;
		/// <summary>
		/// Created only for modes 0 and 1 outside plan mode, so it stays null for electrical modes
		/// and in plan mode; every use checks for null first.
		/// </summary>
		private PipingCreateInsulationAndFlowPanel insulationAndFlowPanel;
		/// <summary>
		/// 0 with no fourth command token, 1 for an unrecognised token, then 2 to 8 for the
		/// electrical tokens; the numbers do not follow token order (ElCablePipe is 8, Electric is
		/// 7).
		/// </summary>
		private int materialMode;
		/// <summary>
		/// Index into the run's vertical base points used to shift the next run; 0 means no shift.
		/// It is set only by a location tracker click.
		/// </summary>
		private int alignmentIndex;
		/// <summary>
		/// Route entity of the current preview; set by SetRoute and cleared whenever the preview is
		/// cancelled or committed, so the context rotate control and location button only work on a
		/// live preview.
		/// </summary>
		private FacilityEntity routeEntity;
		/// <summary>
		/// Copy of the point the current preview was built from; its Viewport feeds
		/// GetVerticalBasePoints and its Vector/Normal orient the rotate control.
		/// </summary>
		private SelectedPoint cmdSelectedPoint;
		/// <summary>
		/// Stack of committed points; OnBack pops it and re-bases selectPoint on the new top, and a
		/// failed pick re-bases on the current top.
		/// </summary>
		private PointArray backPointArray;

		/// <summary>
		/// Extra rotation applied to the run's vertical vector for sized (two-dimension or
		/// refrigerant) sections; restored per material mode at start and saved whenever the rotate
		/// control is applied.
		/// </summary>
		private Matrix rotateMatrix;
		private SpotPartsRotateControlPlane contextControlRotate;

		/// <summary>
		/// Set when the pipe size came from the flow measure panel; SetRoute then writes the
		/// panel's flow volume onto the run. Any typed size change clears it.
		/// </summary>
		private bool isSetFlowVolume;
		/// <summary>
		/// Duct counterpart of isSetFlowVolume; SetRoute uses it only when isSetFlowVolume is
		/// false.
		/// </summary>
		private bool isSetAirVolume;
		/// <summary>
		/// The single entity selected when the command started; OnStart copies its parameters into
		/// the panels without a dialog.
		/// </summary>
		private DbEntity spuitEntity;
		#endregion

		public VerticalPipingCreate()
		{
		}

		/// <summary>
		/// Takes a preselected single entity as the reference and clears the selection. It derives
		/// materialMode from cmd[3], then builds and registers the panels in display order: size,
		/// layer, height, plan floor, insulation/flow and display. It wires the events and restores
		/// the saved rotation. Returns true in all paths.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.spuitEntity = null;
			// Only a selection of exactly one entity becomes the reference; any larger selection
			// is just cleared.
			if (selectEntity != null && selectEntity.Count == 1)
			{
				spuitEntity = selectEntity.get_Item(0).Entity;
			}

			if (selectEntity != null)
			{
				selectEntity.Clear();
			}
			// Per-run state is reset here so a run starts with no preview, no committed points and
			// no measured volumes.
			this.materialMode = 0;
			this.alignmentIndex = 0;
			this.routeEntity = null;
			this.cmdSelectedPoint = null;
			this.backPointArray = new PointArray();
			this.isSetFlowVolume = false;
			this.isSetAirVolume = false;

			//各部材を選択して実行する
			if (cmd.Length > 3)
			{
				// Any fourth token first gives mode 1, and a recognised name then overrides it;
				// for example cmd[3] "ElLaceway" gives 4, while an unknown token stays at 1.
				this.materialMode = 1;
				if (cmd[3] == "ElRack")
				{
					this.materialMode = 2;
				}
				else if (cmd[3] == "ElDuct")
				{
					this.materialMode = 3;
				}
				else if (cmd[3] == "ElLaceway")
				{
					this.materialMode = 4;
				}
				else if (cmd[3] == "ElBusduct")
				{
					this.materialMode = 5;
				}
				else if (cmd[3] == "ElPipe")
				{
					this.materialMode = 6;
				}
				else if (cmd[3] == "ElCablePipe")
				{
					this.materialMode = 8;
				}
				else if (cmd[3] == "Electric")
				{
					this.materialMode = 7;
				}
			}

			this.selectPoint = new SelectPoint();
			// CreatingRoute mode is set before any panel exists, so the first mouse move already
			// snaps as a route creation.
			this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.CreatingRoute;

			if (Application.PlanMode)
			{
				// Only modes 0 and 1 in plan mode hide the height part of the tooltip; in that
				// case the heights come from plan settings rather than from a visible height
				// panel.
				if (this.materialMode < 2)
				{
					//縦配管は平面の場合はスナップレベルを表示しない
					this.selectPoint.HideHeightOfToolTip = true;
				}
			}

			//サイズ設定パネル
			this.panel = new PipingCreatePanel(this.materialMode, 1, Application.PlanMode, this.ArticleMarkSetting);
			// Subset ordering is loaded from document settings before the combo box is filled, so
			// the combo uses that order.
			PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
			partsSubSetOrder.Load(DocumentSettings);
			this.panel.SetPartsSubSetOrder(partsSubSetOrder);
			this.panel.SetRefrigerantPipeSizeList(this.RefrigerantSizeSetting);
			this.panel.PartsSubSetSelectedChanged += PartsSubSetSelectedChanged;
			this.panel.PartsSubSetConfigureButtonClick += PartsSubSetConfigureButtonClick;
			this.panel.RefrigerantPipeSizeConfigureButtonClick += RefrigerantSizeSettingConfigureButtonClick;
			this.panel.WiringMaterialConfigureButtonClick += WiringMaterialConfigureButtonClick;
			this.panel.AddPartsSubSetComboBox(this.FindEntities(typeof(PartsSubSet)));
			this.panel.AddWiringMaterialValueBox();
			// Electrical modes (2 and above) hide the single/double choice; IsSingle also forces
			// double for electrical rectangular categories.
			if (this.materialMode >= 2)
			{
				this.panel.HideSingleMode();
			}

			if (this.materialMode <= 1)
			{
				//断熱・流向設定パネル
				if (ValleLia.Application.PlanMode == false)
				{
					this.insulationAndFlowPanel = new PipingCreateInsulationAndFlowPanel(this.materialMode);
				}
			}
			this.AddPanel(this.panel, 20);

			// The flow measure tab is shown for pipes, hidden for ducts and left untouched for
			// electrical modes.
			switch (this.materialMode)
			{
				case 0:
					this.HvacMeasurePanel.IsShowFlowMeasureTab = true;
					break;
				case 1:
					this.HvacMeasurePanel.IsShowFlowMeasureTab = false;
					break;
				default:
					break;
			}

			//配管の場合は配線層設定パネル
			this.AddFacilityLayerPanel(this.materialMode, null);

			//高さ設定パネル
			this.heightPanel = new VerticalPipingCreateHeightPanel(this.FloorHeightSetting, this.Settings, this.materialMode);
			// In plan mode for modes 0 and 1 the height panel is registered invisibly instead of
			// being dropped, because other methods still read and write it.
			if (Application.PlanMode && this.materialMode < 2)
			{
				this.AddInvisiblePanel(this.heightPanel);
			}
			else
			{
				this.AddPanel(this.heightPanel, 20);
			}

			if (Application.PlanMode && this.materialMode < 2)
			{
				//平面表示モードで配線層が異なる
				this.floorPanel = new VerticalPipingCreateFloorPanel(this);
				this.AddPanel(this.floorPanel, 20);
			}
			// Added only when the constructor above ran, which is modes 0 and 1 outside plan mode.
			if (this.insulationAndFlowPanel != null)
			{
				this.AddPanel(this.insulationAndFlowPanel);
			}

			//状態設定パネル
			this.displayPanel = new PipingCreateDisplayPanel(this.materialMode);
			this.displayPanel.SetSizeTextDisable();
			this.AddPanel(this.displayPanel, 20);

			//イベントセット
			this.panel.SizeTextChanged += SizeTextChanged;
			this.panel.SizeCheckBoxChanged += SizeCheckBoxChanged;
			this.panel.SingleModeChanged += SingleModeChanged;
			this.panel.DuctulatorButtonClick += DuctulatorButtonClick;
			this.panel.SpoitButtonClick += SpoitButtonClick;
			if (this.insulationAndFlowPanel != null)
			{
				this.insulationAndFlowPanel.PanelChanged += this.InsulationAndFlowPanelChanged;
			}

			// Keeps the layer panel's single-line state in step with the size panel's initial
			// choice; SingleModeChanged repeats this on each change.
			if (this.LayerPanel != null)
			{
				this.LayerPanel.SingleMode = this.IsSingle();
			}

			//縦配管の回転有無について
			this.rotateMatrix = Matrix.Identity;		// 複線を作成した時、直前に作成した配管がひねって作成されないように修正する
			// Restores the rotation saved for this material mode, for example under the key ending
			// ".2" for cable rack; the identity string is the default when nothing has been saved.
			this.rotateMatrix = Matrix.Parse(Application.TemporaryParameters.GetString("VerticalPipingCreate.Rotate." + this.materialMode, this.rotateMatrix.ToString()));

			// For plan-mode piping with the size check box off, the subset always follows the
			// layer's subset, so the purpose size drives the run.
			if (Application.PlanMode && this.materialMode == 0)
			{
				//平面配管の場合はサイズが同じものを呼び出す
				if (this.panel.SizeCheckBoxChecked == false)
				{
					uint layerPartsSubSetId = GetLayerPartsSubSetID();
					if (this.panel.PartsSubSetID != layerPartsSubSetId)
					{
						this.panel.PartsSubSetID = layerPartsSubSetId;
					}
				}
			}

			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Starts point selection after applying the reference entity. It presets the volume flags
		/// when the measure panel's current selection already matches the size text, so the first
		/// preview carries the measured volume.
		/// </summary>
		public override void OnStart()
		{
			if (Application.get_Debug("ラバー色表示"))
			{
				this.RubberColorInRubberEntities = true;
			}
			if (this.IsSpuitingEntity(this.spuitEntity))
			{
				this.SpuitedEntityToPanel(this.spuitEntity, false);
			}

			this.SelectItem = this.selectPoint;

			// For pipes, one size value must match the flow measure selection; for ducts both size
			// texts must be present and match the air volume selection. For example, a duct
			// 400×300 that matches the ductulator's result sets isSetAirVolume.
			if (this.materialMode == 0 && this.IsShowSelectedHvacMeasurePanelForFlowMeasure)
			{
				if (!string.IsNullOrEmpty(this.panel.Size1Text))
				{
					if (this.HvacMeasurePanel.IsSameSelectedFlowVolumeSize(StringConvert.ToDouble(this.panel.Size1Text)))
					{
						this.isSetFlowVolume = true;
					}
				}
			}
			else if (this.materialMode == 1 && this.IsShowSelectedHvacMeasurePanelForDuctulator)
			{
				if (!string.IsNullOrEmpty(this.panel.Size1Text) && !string.IsNullOrEmpty(this.panel.Size2Text))
				{
					if (this.HvacMeasurePanel.IsSameSelectedAirVolumeSize(StringConvert.ToDouble(this.panel.Size1Text), StringConvert.ToDouble(this.panel.Size2Text)))
					{
						this.isSetAirVolume = true;
					}
				}
			}
			// The layer's purpose type takes priority when snapping; a layer without a purpose
			// leaves the selector's default.
			Purpose purpose = GetPurposeEntityOfLayer();
			if (purpose != null)
			{
				this.selectPoint.PriorityPurpose = purpose.PurposeType;
			}

			GC.KeepAlive(this);
		}
		public override void OnEnd()
		{
		}
		/// <summary>
		/// Enter finishes the command. Committed runs were already flushed in OnSelectChangedPoint,
		/// so only the uncommitted preview is discarded here.
		/// </summary>
		public override void OnEnter()
		{
			//前回作成のラバーを消す
			this.CancelUpdateEntities();

			this.routeEntity = null;
			this.cmdSelectedPoint = null;
			this.backPointArray.Clear();
			this.selectPoint.Clear();
			this.CommandEnd();
		}
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}
		/// <summary>
		/// With trackers shown (SelectItem null), Back only returns to point selection. Otherwise
		/// it pops the last committed point, re-bases the selector and undoes the last flushed run,
		/// or ends the command when nothing was flushed. For example, with points A and B
		/// committed, Back leaves A as the base point and undoes B's run.
		/// </summary>
		public override void OnBack()
		{
			if (this.SelectItem == null)
			{
				this.ClearTracker();
				this.SelectItem = this.selectPoint;
			}
			else
			{
				if (this.backPointArray.Count > 0)
				{
					int lastIndex = this.backPointArray.Count - 1;
					this.backPointArray.RemoveAt(lastIndex);
				}

				Point basePoint;
				if (this.backPointArray.Count > 0)
				{
					int lastIndex = this.backPointArray.Count - 1;
					basePoint = this.backPointArray[lastIndex];
					this.selectPoint.SetBasePoint(basePoint);
				}
				else
				{
					this.selectPoint.SetBasePoint();
				}

				if (this.FlushCount > 0)
				{
					this.Undo();
				}
				else
				{
					this.CommandEnd();
				}
			}
		}
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Rebuilds the preview at the cursor: the previous preview is cancelled first so only one
		/// temporary run exists, and SetRoute errors are ignored while moving; they are reported
		/// only on a click.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			string errText = null;

			if (Application.Debug && Application.get_Debug("ラバーOFF"))
			{
				//デバック時仕様：ラバー描写なし
				GC.KeepAlive(this);
				return;
			}
			this.CancelUpdateEntities();

			this.routeEntity = null;
			this.cmdSelectedPoint = null;

			errText = null;
			this.SetRoute(tempItem, ref errText);

			this.Invalidate();
			this.UpdateToolTipText(tempItem);
		}
		/// <summary>
		/// Runs before a click is accepted: a shaft passes an empty floor name, otherwise the start
		/// floor (plan floor panel or heightPanel.FloorName1). The click is accepted only when
		/// CheckLayerIDAndFloor returns 0.
		/// </summary>
		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			//ここから先はポイントクリック時の1点目限定
			bool isShaft = this.floorPanel != null ? this.floorPanel.IsShaft : this.heightPanel.IsShaft;
			string floorName = "";
			if (!isShaft)
			{
				//開始位置の配線層の有無
				floorName = this.floorPanel != null ? this.floorPanel.BaseFloorName : heightPanel.FloorName1;
			}

			return (this.CheckLayerIDAndFloor(floorName) == 0);
		}
		public override void OnLeavePoint()
		{
		}
		/// <summary>
		/// Commits a run for a single picked point. On failure it reports the error, drops the
		/// preview and keeps the old base point. On success it flushes the run, updates lifting
		/// height or static pressure when the point was on an existing entity, saves panel settings
		/// under the current layer's keys and makes the point the new base.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			string errText = null;

			if (this.selectPoint.Count != 1)
			{
				return;
			}

			//前回作成のラバーを消す
			this.CancelUpdateEntities();
			this.routeEntity = null;
			this.cmdSelectedPoint = null;

			errText = null;
			if (!this.SetRoute(this.selectPoint[0], ref errText))
			{
				Application.Message.Error(errText);
				this.CancelUpdateEntities();
				this.routeEntity = null;
				this.cmdSelectedPoint = null;

				Point basePoint;
				if (this.backPointArray.Count > 0)
				{
					int lastIndex = this.backPointArray.Count - 1;
					basePoint = this.backPointArray[lastIndex];
					this.selectPoint.SetBasePoint(basePoint);
				}
				else
				{
					this.selectPoint.SetBasePoint();
				}
				this.selectPoint.Clear();
			}
			else
			{
				// Only ducts (mode 1) take the static pressure update; pipes and all electrical
				// modes take the lifting height update.
				bool conductor = (this.materialMode == 1);

				this.FlushUpdateEntities();

				if (!conductor)
				{
					if (this.selectPoint[0].Entity != null)
					{
						this.Calc_UpdateLiftingHeight();
					}
				}
				else
				{
					if (this.selectPoint[0].Entity != null)
					{
						this.Calc_UpdateStaticPressure();
					}
				}

				//部材選択を保存する
				this.SavePartsSubSetID();
				// Insulation and flow settings are only saved for pipe and duct modes;
				// SaveInsulation and SaveFlow themselves do nothing when the insulation panel is
				// null.
				if (this.materialMode <= 1)
				{
					//断熱を保管する
					this.SaveInsulation();
					this.SaveFlow();
				}

				this.routeEntity = null;
				this.cmdSelectedPoint = null;
				this.backPointArray.Add(selectPoint[0].Point);
				Point basePoint;
				if (this.backPointArray.Count > 0)
				{
					int lastIndex = this.backPointArray.Count - 1;
					basePoint = this.backPointArray[lastIndex];
					this.selectPoint.SetBasePoint(basePoint);
				}
				else
				{
					this.selectPoint.SetBasePoint();
				}
				this.selectPoint.Clear();

			}
			this.Invalidate();
		}
		/// <summary>
		/// Re-reads everything tied to the layer. It shows the purpose's DoubleMinimum hint for
		/// pipes, then restores the subset saved for this layer or falls back to the layer's
		/// subset. It applies the purpose size only when the subset did not change, reloads
		/// insulation and flow settings under the new layer keys and refreshes the preview.
		/// </summary>
		public override void OnLayerChanged()
		{
			Purpose purpose = null;
			uint purposeId = this.GetLayerPurposeID();
			if (purposeId != 0)
			{
				purpose = this.FindEntity(purposeId) as Purpose;
			}
			if (purpose != null)
			{
				string paraKey = "DoubleMinimum";
				// Only pipes show the automatic single-line hint, and only when the purpose option
				// has a DoubleMinimum entry; otherwise the hint text is cleared.
				if (this.materialMode == 0 && purpose.Option != null && purpose.Option.ContainsKey(paraKey))
				{
					string line = "{0}以下 単線";
					this.panel.SetAutoSingleModeText(string.Format(line, purpose.Option.get_Item(paraKey)));
				}
				else
				{
					this.panel.SetAutoSingleModeText("");
				}
				Layer layerEntity = this.Layers.FindLayer(this.GetSelectedLayerID());
				if (layerEntity != null)
				{
					this.panel.LayerName = layerEntity.Name;
				}
				else
				{
					this.panel.LayerName = "";
				}

				this.selectPoint.PriorityPurpose = purpose.PurposeType;
			}

			bool isSelected = true;

			// Plan-mode ducts skip subset restoring entirely, which matches SavePartsSubSetID
			// never saving for ducts in plan mode.
			if (!(Application.PlanMode && this.materialMode == 1))
			{
				//直前部材選択値をパネルに前納する
				uint partsSubSetID = this.LoadPartsSubSetID();
				// A saved ID is used only when it still resolves to an entity. Otherwise the
				// layer's subset is used, and in plan-mode piping with the size box unchecked the
				// layer's subset also wins over the saved one.
				if (partsSubSetID != 0 && this.FindEntity(partsSubSetID) != null)
				{
					if (Application.PlanMode == true && this.materialMode == 0)
					{
						//平面表示では 機器一覧に比較して違うサイズの時は呼び出さない
						if (this.panel.SizeCheckBoxChecked == false)
						{
							partsSubSetID = this.GetLayerPartsSubSetID();
						}
					}
				}
				else
				{
					partsSubSetID = this.GetLayerPartsSubSetID();
				}

				if (partsSubSetID != 0)
				{
					// Compared before assigning: if the panel already held the restored ID (say 12
					// and 12), the purpose size is applied below; if it changes (12 to 15), the
					// purpose size is not applied here.
					isSelected = (this.panel.PartsSubSetID == partsSubSetID);
					this.panel.PartsSubSetID = partsSubSetID;
				}
			}


			//用途に合わせたサイズを表示する
			if (isSelected && this.panel.IsSelectedPurposeSize())
			{
				PartsSubSet partsSubSet = null;
				// Passing null makes GetPurposePlanSize use the panel's current subset.
				this.panel.AcquireSizeParametersByPlanSize(this.GetPurposePlanSize(partsSubSet));
			}
			
			this.LoadInsulation();
			this.LoadFlow();
			if (this.SelectItem != null)
			{
				this.RepeatTemp();
			}
		}
		/// <summary>
		/// Filters what the eyedropper may pick, using the same per-mode rules as the reference
		/// entity at start.
		/// </summary>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			return this.IsSpuitingEntity(entity);
		}
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			// Picked entities go through the parameter dialog, unlike the start-up reference, and
			// the eyedropper button is released afterwards.
			this.SpuitedEntityToPanel(entity, true);
			this.panel.SpoitButtonChecked = false;
			GC.KeepAlive(this);
		}
		public override void OnCancelSpuitEntity(string key)
		{
			this.panel.SpoitButtonChecked = false;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Builds the right-click panel only during point selection. The rotate control is added
		/// only when a preview exists and the mode is neither electrical pipe (6) nor cable (8).
		/// The location change button is enabled only for double-line runs.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			VerticalPipingCreateContextPanel verticalPipingCreateContextPanel;

			ContextPanel panel = new ContextPanel();

			if (this.SelectItem != null)
			{
				this.contextControlRotate = null;

				if (this.cmdSelectedPoint != null && this.panel.MaterialMode != 6 && this.panel.MaterialMode != 8)
				{
					//回転がある時は回転用コントロールを作る
					this.contextControlRotate = new SpotPartsRotateControlPlane();
					this.contextControlRotate.ParameterSubKey = "AngleVertical";
					SelectedPoint item = this.cmdSelectedPoint;
					Point itemVector = item.Vector;
					Point itemNormal = item.Normal;

					Point zVector = Point.ZVector;
					// When the picked face is not horizontal, the rotate plane falls back to X
					// vector and Z normal, so the control always rotates about the vertical.
					if (!itemNormal.IsParallel(zVector))
					{
						itemVector = Point.XVector;
						itemNormal = Point.ZVector;
					}
					this.contextControlRotate.SetMatrix(itemVector, itemNormal, this.rotateMatrix);
					this.contextControlRotate.ButtonClickEvent += ContextRotateClick;
					this.contextControlRotate.ButtonRotateByLineClickEvent += ContextRotateByLineClick;
				}

				verticalPipingCreateContextPanel = new VerticalPipingCreateContextPanel(this.panel,
					this.heightPanel,
					this.floorPanel,
					this.insulationAndFlowPanel,
					this.LayerPanel,
					this.contextControlRotate);
				verticalPipingCreateContextPanel.EnabledLocationChangeButton = !this.IsSingle();
				verticalPipingCreateContextPanel.ClickLocationChangeButton += this.ClickLocationChangeButton;
				verticalPipingCreateContextPanel.PartsSubSetSelectedChanged += this.PartsSubSetSelectedChanged;
				verticalPipingCreateContextPanel.SizeTextChanged += this.ContextSizeTextChanged;
				verticalPipingCreateContextPanel.DuctulatorButtonClick += DuctulatorButtonClick;
				verticalPipingCreateContextPanel.RefrigerantPipeSizeflatButtonClick += this.RefrigerantSizeSettingConfigureButtonClick;

				panel.AddControl(verticalPipingCreateContextPanel);

				if (this.contextControlRotate != null)
				{
					panel.AddControl(this.contextControlRotate);
				}
			}
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Receives a size from the measure bar: args[1] names the kind, args[2] is size 1 and
		/// args[3] the optional size 2. For example "Duct", "400", "300" sets a 400×300 duct,
		/// checks the size box and marks the air volume for the next runs; a kind that does not
		/// match the mode is ignored.
		/// </summary>
		public override void OnSetHvacSize(string[] args)
		{
			if (!this.panel.IsDuctulatorButtonEnabled())
			{
				//空調設定時以外は無視する
				GC.KeepAlive(this);
				return;
			}

			if (args.Length > 2)
			{
				if (args[1] == "Pipe" && this.materialMode == 0 && this.panel.IsDuctulatorButtonEnabled())
				{
					this.panel.Size1 = StringConvert.ToDouble(args[2]);
					this.panel.SizeCheckBoxChecked = true;
					this.isSetFlowVolume = true;
				}
				else if (args[1] == "Duct" && this.materialMode == 1)
				{
					this.panel.Size1 = StringConvert.ToDouble(args[2]);
					if (args.Length > 3)
					{
						this.panel.Size2 = StringConvert.ToDouble(args[3]);
					}
					this.panel.SizeCheckBoxChecked = true;
					this.isSetAirVolume = true;
				}

			}
		}
		public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Rotates the run to match a line picked in a horizontal view. A zero angle, including
		/// when no angle is found, leaves the rotation unchanged; otherwise the Z rotation is
		/// combined into the control's matrix and applied through ContextRotateClick, which also
		/// saves it.
		/// </summary>
		public override void OnSpuitedLine(string key, SelectedLine item)
		{
			//XY平面のみ対応
			Point normal = item.Viewport.BasePlaneNormal;
			if (!normal.IsNearXY())
			{
				GC.KeepAlive(this);
				return;
			}

			//ビューフィルタ角度を求める
			double viewFilterAngle = 0.0;
			Line line = item.Line;

			viewFilterAngle = this.GetRotateAngleWithEntityToLine(this.routeEntity, line, item.Viewport);
			if (viewFilterAngle == 0.0)
			{
				GC.KeepAlive(this);
				return;
			}

			Matrix tm = Matrix.RotationZ(viewFilterAngle);
			this.contextControlRotate.MultipleMatrix(tm);
			this.ContextRotateClick(this, null);
		}
		public override void OnCancelSpuitLine(string key)
		{
		}
		#region コンボボックス変更時
		/// <summary>
		/// Rebuilds the size choices for the newly selected subset and applies the purpose size
		/// when that option is active. It updates the measure bar path and insulation availability,
		/// saves the selection in plan mode or for refrigerant sizes, and refreshes the preview or
		/// returns from tracker mode.
		/// </summary>
		private void PartsSubSetSelectedChanged(object sender, EventArgs e)
		{
			PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;

			if (partsSubSet != null)
			{
				string category = "";

				string busductTable = "";
				// Busduct size tables differ by maker: a generic busduct table, replaced by the
				// other one when the subset is that maker's busduct.
				if (partsSubSet.IsElBusduct())
				{
					busductTable = "KYTEC";
					if (partsSubSet.IsElSchneiderBusduct())
					{
						busductTable = "SCHNEIDER";
					}
				}

				category = string.Empty;
				bool outSideLabel = false;
				bool insideLabel = false;
				List<string> textList = null;
				List<string> size1TextList = null;
				List<string> size2TextList = null;
				List<BusductSizeInfo> busductSizeInfoList = null;
				// outSideLabel and insideLabel become true when the size list has no second or
				// fifth label; they decide below whether the panel shows one, two or three size
				// columns.
				if (partsSubSet.GetSizeCategory(ref category))
				{
					if (!string.IsNullOrEmpty(category))
					{
						SizeList sizeList = Application.SizeTable.get_SizeLists(category);
						if (sizeList != null)
						{
							outSideLabel |= string.IsNullOrEmpty(sizeList.Label2);
							insideLabel |= string.IsNullOrEmpty(sizeList.Label5);
						}
						if (Size.IsPipeType(Size.GetSizeType(category)))
						{
							//配管
							textList = partsSubSet.GetSizeAll();
						}
						else
						{
							// Busduct widths and heights go into one deduplicated list; for
							// example entries 400×100 and 400×150 give "400", "100" and "150".
							if (partsSubSet.HasBusductSizeList())
							{
								busductSizeInfoList = partsSubSet.GetBusductSizeList();
								textList = new List<string>();
								foreach (BusductSizeInfo busduct in busductSizeInfoList)
								{
									double temp;
									temp = busduct.Width;
									textList.Add(temp.ToString());
									temp = busduct.Height;
									textList.Add(temp.ToString());
								}
								textList = textList.Distinct().ToList();
							}
							else if (!(partsSubSet.IsElRack() || partsSubSet.IsElDuct() || partsSubSet.IsElLaceway()))
							{
								//ダクトの場合
								textList = Application.SizeTable.GetSizeList(category);
							}
							else
							{
								//電気教材は独自リストから設定する
								ValueList sizeTextList = new ValueList();
								ValueList size2TextList2 = new ValueList();
								if (partsSubSet.IsElRack())
								{
									sizeTextList.AddRange(Application.ValueLists[PrmName.ElRack_W]);
									size2TextList2.AddRange(Application.ValueLists[PrmName.ElRack_H]);
								}
								else if (partsSubSet.IsElDuct())
								{
									sizeTextList.AddRange(Application.ValueLists[PrmName.ElDuct_W]);
									size2TextList2.AddRange(Application.ValueLists[PrmName.ElDuct_H]);
								}
								else if (partsSubSet.IsElLaceway())
								{
									sizeTextList.AddRange(Application.ValueLists[PrmName.ElLaceway_W]);
									size2TextList2.AddRange(Application.ValueLists[PrmName.ElLaceway_H]);
								}
								size1TextList = new List<string>();
								if (sizeTextList.Count > 0)
								{
									foreach (ValueListItem item in sizeTextList)
									{
										size1TextList.Add(item.Name);
									}
								}
								size2TextList = new List<string>();
								if (size2TextList2.Count > 0)
								{
									foreach (ValueListItem item in size2TextList2)
									{
										size2TextList.Add(item.Name);
									}
								}
							}
						}
					}
				}
				else if (partsSubSet.IsElectric() == true)
				{
					//電線管
					//ケーブルラックとケーブルダクトとレースウェイを部材選択で選びなおすとこのルートを通る
					if (partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
					{
						category = partsSubSet.Pipes[0].GetSizeType();

						if (!string.IsNullOrEmpty(category))
						{
							SizeList sizeList = Application.SizeTable.get_SizeLists(category);
							if (sizeList != null)
							{
								outSideLabel |= string.IsNullOrEmpty(sizeList.Label2);
								insideLabel |= string.IsNullOrEmpty(sizeList.Label5);
							}
							textList = Application.SizeTable.GetSizeList(category);
						}
					}
				}

				// The list is never passed empty: a missing or empty list becomes the single entry
				// "0".
				if (textList == null)
				{
					textList = new List<string>();
				}
				if (textList.Count == 0)
				{
					textList.Add("0");
				}
				// With a fifth label present, all three columns share one list. With both labels
				// missing, one column is shown. With only the fifth missing, two columns are
				// shown, using separate width/height lists when they were built.
				if (!insideLabel)
				{
					this.panel.SetSizeList(textList, textList, textList, category);
				}
				else
				{
					if (!outSideLabel)
					{
						if (size1TextList != null && size2TextList != null)
						{
							this.panel.SetSizeList(size1TextList, size2TextList, null, category, busductTable, busductSizeInfoList);
						}
						else
						{
							this.panel.SetSizeList(textList, textList, null, category, busductTable, busductSizeInfoList);
						}
					}
					else
					{
						this.panel.SetSizeList(textList, null, null, category);
					}
				}
				//用途に合わせたサイズを表示する
				if (this.panel.IsSelectedPurposeSize())
				{
					this.panel.AcquireSizeParametersByPlanSize(this.GetPurposePlanSize(partsSubSet));
				}

				if (partsSubSet.IsElectric() == false)
				{
					// The measure bar gets the material tree path with that fixed word removed,
					// kept separately for pipes and ducts.
					SpotPartsTreeItem pipeParentItem = partsSubSet.GetPipeTreeItem();
					if (pipeParentItem != null)
					{
						if (partsSubSet.IsPipe())
						{
							this.HvacMeasurePanel.PartsSubsetPathPipe = pipeParentItem.Parent.FullPath.Replace("材料", "");
						}
						else if (partsSubSet.IsDuct())
						{
							this.HvacMeasurePanel.PartsSubsetPathDuct = pipeParentItem.Parent.FullPath.Replace("材料", "");
						}
					}
				}

				if (this.insulationAndFlowPanel != null)
				{
					// Insulation is disabled for electrical subsets, two- and three-line
					// refrigerant pipes and both cardboard duct kinds.
					bool insulationEnable = (partsSubSet.IsElectric() ||
						partsSubSet.IsRefrigerantPipe2() ||
						partsSubSet.IsRefrigerantPipe3() ||
						partsSubSet.IsRectCardboardDuct() ||
						partsSubSet.IsPolygonCardboardDuct()) == false;

					this.insulationAndFlowPanel.InsulationEnable = insulationEnable;
				}

			}

			// The subset is saved on selection only in plan mode or for refrigerant sizes; other
			// cases are saved when a run is committed.
			if (Application.PlanMode || Size.IsRefrigerantPipeCategory(this.panel.SizeType))
			{
				//保存データを更新する
				this.SavePartsSubSetID();
			}

			if (this.SelectItem != null)
			{
				this.RepeatTemp();
			}

			this.OperationMessage = string.Format("{0}を作成する位置を指定します", this.GetMaterialMessage());

			if (this.SelectItem == null)
			{
				this.ClearTracker();
				this.SelectItem = this.selectPoint;
			}
		}
		/// <summary>
		/// Opens the subset settings dialog with the preview removed. On OK the dialog's changes
		/// are flushed and the combo rebuilt with the chosen ID and reloaded order; on Cancel its
		/// changes are cancelled. The route fields are cleared in both cases because no preview
		/// survives.
		/// </summary>
		private void PartsSubSetConfigureButtonClick(object sender, EventArgs e)
		{
			this.CancelUpdateEntities();
			this.routeEntity = null;
			this.cmdSelectedPoint = null;

			uint id = this.panel.PartsSubSetID;

			PartsSubSetOrder partsSubSetOrder;
			if (this.PartsSubSetConfigure(ValleLia.Application.MainForm, ref id))
			{
				//設定変更を確定する
				this.FlushUpdateEntities();
				this.routeEntity = null;
				this.cmdSelectedPoint = null;

				this.panel.ClearPartsSubSetComboBox();
				this.panel.AddPartsSubSetComboBox(this.FindEntities(typeof(PartsSubSet)));
				this.panel.PartsSubSetID = id;

				partsSubSetOrder = new PartsSubSetOrder();
				partsSubSetOrder.Load(this.DocumentSettings);
				this.panel.SetPartsSubSetOrder(partsSubSetOrder);
			}
			else
			{
				//設定変更を破棄する
				this.CancelUpdateEntities();
				this.routeEntity = null;
				this.cmdSelectedPoint = null;
			}
		}
		private void RefrigerantSizeSettingConfigureButtonClick(object sender, EventArgs e)
		{
			this.CancelUpdateEntities();

			// The refrigerant size list is reloaded after the dialog whatever its result.
			this.RefrigerantSizeSettingConfigure(this.panel);
			this.panel.SetRefrigerantPipeSizeList(this.RefrigerantSizeSetting);
			GC.KeepAlive(this);
		}
		private void WiringMaterialConfigureButtonClick(object sender, EventArgs e)
		{
			this.CancelUpdateEntities();

			// Enter-based selection is turned off before the dialog, so the dialog's own Enter
			// does not confirm a point.
			this.selectPoint.SelectByEnter = false;

			uint WiringMaterialID_Origin = 0;
			WiringMaterialInfo wiringMaterial = this.panel.WiringMaterial;
			if (wiringMaterial != null)
			{
				WiringMaterialID_Origin = wiringMaterial.ID;
			}
			// The ID is passed by reference and carries the dialog's choice; on OK the value box
			// is rebuilt with fresh article marks and that ID is selected.
			if (this.WiringMaterialConfigure(ref WiringMaterialID_Origin, true) == DialogResult.OK)
			{
				this.panel.ClearWiringMaterialValueBox();
				this.panel.ArticleMarkSetting = this.ArticleMarkSetting;
				this.panel.AddWiringMaterialValueBox();
				this.panel.WiringMaterialID = WiringMaterialID_Origin;
			}
			GC.KeepAlive(this);
		}

		#endregion
		#region サイズ情報変更時
		/// <summary>
		/// Context-panel size edits only refresh the preview; unlike SizeTextChanged they keep the
		/// measured volume flags.
		/// </summary>
		void ContextSizeTextChanged(object sender, EventArgs e)
		{
			if (this.SelectItem != null)
			{
				this.RepeatTemp();
			}
		}
		/// <summary>
		/// A typed size no longer matches the measured flow or air volume, so both flags are
		/// cleared and point selection is resumed if trackers were shown.
		/// </summary>
		private void SizeTextChanged(object sender, EventArgs e)
		{
			this.isSetFlowVolume = false;
			this.isSetAirVolume = false;

			if (this.SelectItem == null)
			{
				this.ClearTracker();
				this.SelectItem = this.selectPoint;
			}
		}
		/// <summary>
		/// For pipes whose subset differs from the layer's subset, the layer's subset is restored;
		/// otherwise the purpose size of the current subset is loaded into the panel. The preview
		/// is then refreshed.
		/// </summary>
		private void SizeCheckBoxChanged(object sender, EventArgs e)
		{
			uint partsSubSetID = base.GetLayerPartsSubSetID();
			if (this.materialMode == 0 && this.panel.PartsSubSetID != partsSubSetID)
			{
				// 使用する部材を変更する
				this.panel.PartsSubSetID = partsSubSetID;
			}
			else
			{
				PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
				if (partsSubSet != null)
				{
					panel.AcquireSizeParametersByPlanSize(this.GetPurposePlanSize(partsSubSet));
				}
			}

			if (this.SelectItem != null)
			{
				this.RepeatTemp();
			}
		}
		private void SingleModeChanged(object sender, UserOperationEventArgs e)
		{
			if (this.SelectItem == null)
			{
				this.ClearTracker();
				this.SelectItem = this.selectPoint;
			}

			if (this.LayerPanel != null)
			{
				this.LayerPanel.SingleMode = this.IsSingle();
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Opens the measure bar on the tab for the subset: the ductulator for ducts, the flow
		/// measure for non-refrigerant pipes, and the bar alone when there is no subset, no pipe
		/// parts folder or a refrigerant pipe.
		/// </summary>
		private void DuctulatorButtonClick(object sender, EventArgs e)
		{
			if (this.panel.PartsSubSetID != 0)
			{
				PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;

				if (partsSubSet != null && partsSubSet.GetPipePartsFolder() != null)
				{
					if (partsSubSet.IsDuct())
					{
						string cmd = "Main.HvacMeasureBar|Show|Ductulator";
						Application.MainForm.OnCommand(cmd);
						GC.KeepAlive(this);
						return;
					}
					else if (!partsSubSet.IsRefrigerantPipe())
					{
						string cmd = "Main.HvacMeasureBar|Show|FlowMeasure";
						Application.MainForm.OnCommand(cmd);
						GC.KeepAlive(this);
						return;
					}
				}
			}
			string cmd2 = "Main.HvacMeasureBar|Show";
			Application.MainForm.OnCommand(cmd2);
			GC.KeepAlive(this);
		}
		/// <summary>
		///  スポイトボタンクリック時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SpoitButtonClick(object sender, EventArgs e)
		{
			// The button acts as a toggle: when checked it cancels the eyedropper, otherwise it
			// starts one whose prompt names the material of this mode.
			if (this.panel.SpoitButtonChecked)
			{
				this.CancelSpuit();
				this.panel.SpoitButtonChecked = false;
			}
			else
			{
				string key = string.Format("参照する{0}を選択します", this.GetMaterialMessage());
				this.StartSpuit(key);
				this.panel.SpoitButtonChecked = true;
			}
			GC.KeepAlive(this);
		}
		private void InsulationAndFlowPanelChanged(object sender, EventArgs e)
		{
			if (this.SelectItem != null)
			{
				this.RepeatTemp();
			}
		}
		/// <summary>
		/// Switches from point selection to tracker mode: one tracker per vertical base point of
		/// the preview run, each named by its index so a click can recover it. Nothing happens
		/// without a preview or when the run has no base points.
		/// </summary>
		private void ClickLocationChangeButton(object sender, EventArgs e)
		{
			if (this.routeEntity != null && this.cmdSelectedPoint != null)
			{
				//接続情報から、位置の点群を生成する
				PointArray points = this.routeEntity.GetVerticalBasePoints(this.cmdSelectedPoint.Viewport);
				if (points != null && points.Count > 0)
				{
					//一時データを消す
					this.SelectItem = null;
					this.ClearTracker();

					//トラッカーを表示する
					Trackers trackers = new Trackers();
					for (int index = 0; index < points.Count; ++index)
					{
						Tracker tracker = new Tracker();
						tracker.LayoutID = this.CurrentLayout.LayoutID;
						tracker.CursorName = ValleLia.Entities.PrmName.get_PassPoints(index);
						tracker.Clicked += LocationChangeTrackerClicked;
						tracker.ToolTipText = "";
						tracker.ClientColorNo = SystemColorNo.Traker;
						tracker.Viewport = this.cmdSelectedPoint.Viewport;
						tracker.Point = points[index];

						trackers.Add(tracker);
					}

					//トラッカーをセットする
					this.AddTrackers(trackers);
					this.Invalidate();

				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 高さ調整ボタンをクリックしたときの処理
		/// ・高さ変更用のトラッカーを表示する
		/// </summary>
		/// <param name="tracker"></param>
		/// <param name="e"></param>
		private void LocationChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			//指定点別に高さ変更番号
			this.alignmentIndex = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);

			this.ClearTracker();
			this.SelectItem = this.selectPoint;

		}

		//部品配置回転ボタンクリック時（垂直）
		private void ContextRotateClick(object sender, EventArgs e)
		{
			this.rotateMatrix = this.contextControlRotate.PlaneMatrix;

			string key = "VerticalPipingCreate.Rotate." + this.materialMode;
			Application.TemporaryParameters.set_String(key, this.rotateMatrix.ToString());

			if (this.SelectItem != null)
			{
				this.RepeatTemp();
			}
		}

		//部品配置角度取得クリック時（垂直）
		private void ContextRotateByLineClick(object sender, EventArgs e)
		{
			//スポイトを開始する
			this.StartSpuitLine(PrmName.Command_VerticalPipingCreate_SpuitLine);	// "Command.VerticalPipingCreate.SpuitLine"
		}

		#endregion
		#region その他メソッド
		/// <summary>
		/// Accepts only facility entities whose kind matches the mode: pipe for 0, duct for 1, and
		/// the electrical kind matching each of modes 2 to 8. Anything else, including null, is
		/// rejected.
		/// </summary>
		private bool IsSpuitingEntity(DbEntity entity)
		{
			FacilityEntity fe =entity as FacilityEntity;
			if (fe != null)
			{
				if (this.materialMode == 0 && fe.IsPipe() == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.materialMode == 1 && fe.IsDuct() == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.materialMode == 2 && fe.IsElRack() == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.materialMode == 3 && fe.IsElDuct() == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.materialMode == 4 && fe.IsElLaceway() == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.materialMode == 5 && fe.IsElBusduct() == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.materialMode == 6 && fe.IsElPipe() == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.materialMode == 8 && fe.IsElCablePipe() == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.materialMode == 7 && fe.IsElectric() == false)
				{
					GC.KeepAlive(this);
					return false;
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// スポイトやクリックで選択した要素
		/// </summary>
		/// <param name="entity"></param>
		private void SpuitedEntityToPanel(DbEntity entity, bool selectDialog)
		{
			// A single-line entity is replaced by the first route among its single-line IDs in the
			// current viewport, so parameters come from the route itself. selectDialog true asks
			// the user which parameters to copy, and only OK applies them. False marks every
			// parameter as checked and applies them directly.
			FacilityEntity fe = entity as FacilityEntity;
			if (fe != null)
			{
				SingleLine sl =fe as SingleLine;
				if (sl != null)
				{
					List<uint> slIDs = sl.GetSingleLineIDs(this.CurrentViewportID);
					if (slIDs != null)
					{
						foreach (uint slId in slIDs)
						{
							DbEntity ent = this.FindEntity(slId);
							if (ent != null)
							{
								FacilityEntity nfe = ent as FacilityEntity;
								if (nfe != null)
								{
									if (nfe.IsRoute())
									{
										fe = nfe;
										break;
									}
								}
							}
						}
					}
				}


			}

			List<ReferenceParameter> pList = this.CreateReferenceParameter(fe);
			if (pList != null)
			{
				string prefix = PrefixName.Piping_Create;	// "Piping.Create.";
				DialogResult dialogResult;
				bool result = true;

				if (selectDialog)
				{
					//ダイアログを開いて選ぶ
					ReferenceEntityParameterDialog refEntityParameterDialog = new ReferenceEntityParameterDialog(prefix, this.Colors, this.Widths, this.Patterns, pList);
					dialogResult = ValleLia.Application.ModalDialog.Show(refEntityParameterDialog);
					//結果を取る

					result = (dialogResult == DialogResult.OK);
				}
				else
				{
					//スポイト時はすべてチェックされているものとして処理を進める
					foreach (ReferenceParameter p in pList)
					{
						p.Check = true;
					}
				}
				if (result)
				{
					SetReferenceParameter(pList, fe);
				}
			}
		}

		/// <summary>
		/// 指定点から竪管を作成する
		/// </summary>
		/// <param name="selectedPoint">指定点</param>
		/// <param name="errText">作成できなかった時のメッセージ</param>
		/// <returns>作成できた時 true</returns>
		private bool SetRoute(SelectedPoint selectedPoint, ref string errText)
		{
			// Builds the run for one point: bottom and top share the point's X and Y and take
			// their Z from plan settings or the height panel. It fails with an error text on a
			// missing subset, zero length or empty size. It then creates the container, registers
			// electrical wiring info, applies the alignment shift, joins a picked horizontal route
			// and sets volumes.
			ContainerNode unionNode = null;
			Point topPoint = selectedPoint.Point;
			Point bottomPoint = selectedPoint.Point;

			//高さ
			if (this.floorPanel != null)
			{
				// In plan mode the range is fixed by drawing settings relative to the base floor,
				// defaulting to -1500 below and 4000 above.
				double planHeight1 = this.DrawingSettings.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight1", -1500.0);
				double planHeight2 = this.DrawingSettings.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight2", 4000.0);
				topPoint.Z = this.FloorHeightSetting.GetHeight(this.floorPanel.BaseFloorName, planHeight2);
				bottomPoint.Z = this.FloorHeightSetting.GetHeight(this.floorPanel.BaseFloorName, planHeight1);
			}
			else
			{
				topPoint.Z = this.heightPanel.Height2;
				bottomPoint.Z = this.heightPanel.Height1;
			}

			// Only pipe and duct modes check for an unusable subset; electrical modes pick their
			// subset further down.
			if (this.materialMode < 2)
			{
				errText = this.GetEmptyPartsSubSetErrorMsg(this.panel.PartsSubSetID);
				if (!string.IsNullOrEmpty(errText))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			Container container = this.CreateContainer();
			Point length = topPoint - bottomPoint;
			// Equal heights give a zero-length run; for example Height1 and Height2 both 3000 fail
			// here, as does a failed container creation.
			if (length.IsNear() || container == null)
			{
				errText = "竪管を作成することができませんでした。長さが0になっています。";
				GC.KeepAlive(this);
				return false;
			}

			CreateContainerArg arg = this.GetCreateContainerArg(selectedPoint);
			if (arg.Size.IsEmpty())
			{
				errText = "竪管を作成することができませんでした。サイズが入力されていません。";
				GC.KeepAlive(this);
				return false;
			}

			// Top comes first, so the route's first point is the upper end.
			PointArray points = new PointArray();
			points.Add(topPoint);
			points.Add(bottomPoint);
			List<uint> createdIDs = new List<uint>();
			uint connectID = 0;
			short connectNo = 0;

			// Cable mode picks its subset from the panel's wiring material, falling back to a
			// subset derived from the wiring material and the container's current subset.
			if (this.materialMode == 8)
			{
				//ケーブルの部材を配線材から求める
				uint cableSubSetID = this.FindElCablePipeSubset(this.panel.WiringMaterial, null);
				if (cableSubSetID == 0)
				{
					cableSubSetID = this.GetCableSubSetByWiringMaterial(this.panel.WiringMaterial, container.CommonAttribute.PartsSubSetID);
				}
				container.CommonAttribute.PartsSubSetID = cableSubSetID;
			}
			// Electrical modes switch to the subset matching the parts tree language when one is
			// found; otherwise the current one is kept.
			if (this.materialMode > 1)
			{
				//言語に合わせた電気部材にする
				uint languageSubSetID = this.GetElectricitySubSetByLanguage(Application.SpotPartsTreeLanguage, container.CommonAttribute.PartsSubSetID);
				if (languageSubSetID != 0)
				{
					container.CommonAttribute.PartsSubSetID = languageSubSetID;
				}
			}

			container.CommonAttribute.IsShaft = this.floorPanel != null ? this.floorPanel.IsShaft : this.heightPanel.IsShaft;
			// This copy, taken before CreateContainer, is what SetInsulationPanelByConnct receives
			// when a union is made below.
			FacilityCommonAttribute commonAttribute = container.CommonAttribute.Clone();
			// connectID and connectNo come back filled and name the node used for wiring info and
			// for joining to the picked entity.
			container.CreateContainer(arg, points, ref connectID, ref connectNo, 0, 0, createdIDs);
			this.SetElectricWireManagementInfos(container, connectID, connectNo);
			this.routeEntity = container.GetRouteEntity();
			this.cmdSelectedPoint = new SelectedPoint();
			this.cmdSelectedPoint.Copy(selectedPoint);

			//指定点の位置合わせ
			if (this.alignmentIndex != 0)
			{
				PointArray basePoints = this.routeEntity.GetVerticalBasePoints(this.cmdSelectedPoint.Viewport);
				if (basePoints != null && basePoints.Count > this.alignmentIndex)
				{
					container.MoveContainer(basePoints[0] - basePoints[this.alignmentIndex]);
				}
			}

			//選択した管に接続する
			if (selectedPoint != null && selectedPoint.Entity != null)
			{
				FacilityEntity createdEntity = this.FindEntity(connectID) as FacilityEntity;
				FacilityEntity selectedEntity = selectedPoint.Entity as FacilityEntity;
				if (createdEntity != null && selectedEntity != null)
				{
					ContainerNode createdNode = createdEntity.GetContainerNode();
					ContainerNode selectedNode = selectedEntity.GetContainerNode();
					if (createdNode != null && selectedNode != null)
					{
						// A picked fitting is resolved to a route: its main node's parent-side
						// route, else its first branch route.
						if (!selectedNode.Movement.IsRoute())
						{
							selectedNode = selectedNode.GetMainNode();
							if (selectedNode.GetRouteNodeOfParentSide() != null)
							{
								selectedNode = selectedNode.GetRouteNodeOfParentSide();
							}
							else
							{
								selectedNode = selectedNode.GetRouteNodeOfBranchSide(0);
							}
						}
						if (selectedNode != null)
						{
							//接続先が縦方向の管の時は接続しない
							if (selectedNode.Movement.Vector.IsParallel(Point.ZVector))
							{
								GC.KeepAlive(this);
								return true;
							}
						}

						// Only the created node whose Z span contains the picked Z is joined. For
						// example a run from 4000 down to -1500 picked at 2800 joins the node
						// covering 2800, and only the first such node is used.
						foreach (ContainerNode node in createdNode.GetAllNodes())
						{
							Line nodeLine = node.Movement.GetLine();
							double startZ = nodeLine.S.Z;
							double pointZ = selectedPoint.Point.Z;
							if ((startZ <= pointZ && nodeLine.E.Z >= pointZ) || (nodeLine.E.Z <= pointZ && startZ >= pointZ))
							{
								uint unionID = 0;
								unionNode = null;
								container.UnionContainer(node.ID, selectedEntity, ref unionNode, ref unionID);
								this.SetInsulationPanelByConnct(node.ID, unionNode, commonAttribute);
								break;
							}
						}
					}
				}
			}

			//風量・流量を設定する
			if (!this.routeEntity.IsElectric() && !this.routeEntity.IsRefrigerantPipe())
			{
				if (this.isSetFlowVolume || this.isSetAirVolume)
				{
					if (this.isSetFlowVolume)
					{
						this.routeEntity.FlowVolumeInput = this.HvacMeasurePanel.FlowVolume;
					}
					else
					{
						this.routeEntity.AirVolumeInput = this.HvacMeasurePanel.AirVolume;
					}
				}

				DbEntities entities = new DbEntities();
				foreach (ContainerNode node in container.Nodes.GetAllNodes())
				{
					if (node.ID != 0)
					{
						entities.Add(this.FindEntity(node.ID));
					}
				}
				this.Calc_UpdateVolumeData(this.materialMode, entities);
			}
			return true;
		}

		/// <summary>
		/// Collects creation options from the panels: saddles for everything except pipes, no
		/// alignment or shape, and a vertical vector from the picked direction that is rotated only
		/// for sized sections and reversed for cable rack on request.
		/// </summary>
		private CreateContainerArg GetCreateContainerArg(SelectedPoint selectPoint)
		{
			Size size = this.GetSize();
			CreateContainerArg arg = new CreateContainerArg();
			arg.Size = size;
			arg.UseSaddle = (this.materialMode != 0);
			arg.TopUseSaddle = (this.materialMode != 0);
			arg.AlignmentV = 0;
			arg.AlignmentH = 0;
			arg.ConnectHeight = false;
			arg.Direction = false;
			arg.ShapePath = "";
			arg.ShapeType = "";
			arg.Reverse = false;

			Point vector = selectPoint.Vector;
			// A picked face that is not horizontal in a Z-axis view falls back to the X vector,
			// keeping the section orientation stable.
			if (!selectPoint.Normal.IsParallel(Point.ZVector) && selectPoint.Viewport.BaseAxis == ValleLia.Math.View.Axis.Z)
			{
				vector = Point.XVector;
			}

			// Round pipes, which show no second size and are not refrigerant, ignore rotateMatrix;
			// everything else has the saved rotation applied.
			if (!this.panel.IsVisibleSize2ComboBox() && !Size.IsRefrigerantPipeCategory(this.panel.SizeType))
			{
				arg.VerticalVector = vector.Vertical();
			}
			else
			{
				//回転を反映する
				arg.VerticalVector = vector.Vertical() * this.rotateMatrix;
			}

			if (this.materialMode == 2 && this.panel.ReverseVerticalVector)
			{
				arg.VerticalVector = -arg.VerticalVector;
			}

			if (this.insulationAndFlowPanel != null)
			{
				arg.FlowReverse = this.insulationAndFlowPanel.FlowReverse;
			}

			GC.KeepAlive(this);
			return arg;
		}

		/// <summary>
		/// A new container for the vertical run, with the attributes the panels give: the layer and
		/// its purpose, the parts subset, the design panel's pen and paint, single or double line
		/// and the base floor (none for a shaft).
		/// </summary>
		private Container CreateContainer()
		{
			Container container = this.CreateEntity(typeof(Container)) as Container;
			if (container == null)
			{
				return null;
			}
			bool isShaft = this.floorPanel != null ? this.floorPanel.IsShaft : this.heightPanel.IsShaft;
			FacilityCommonAttribute commonAttribute = new FacilityCommonAttribute();
			commonAttribute.LayerID = this.GetLayerID();
			commonAttribute.PurposeID = this.GetLayerPurposeID();
			commonAttribute.PartsSubSetID = this.panel.PartsSubSetID;
			commonAttribute.PenColor = this.DesignPanel.Color;
			commonAttribute.PenWidth = this.DesignPanel.Width;
			commonAttribute.PenPattern = this.DesignPanel.Pattern;
			commonAttribute.Paint = this.DesignPanel.Paint;
			commonAttribute.Single = this.IsSingle();
			// A shaft run gets an empty base floor name; otherwise the floor comes from the plan
			// floor panel or heightPanel.FloorName1.
			commonAttribute.BaseFloorName = isShaft ? "" : (this.floorPanel != null ? this.floorPanel.BaseFloorName : this.heightPanel.FloorName1);
			container.CommonAttribute = commonAttribute;
			return container;
		}

		/// <summary>
		/// Decides single or double line in this order: electrical rectangular categories are
		/// always double, an explicit Double or Single wins, and otherwise Size1 is compared with
		/// the purpose's DoubleMinimum option. For example a minimum of 50 makes size 40 single and
		/// size 65 double; no panel or no purpose gives false.
		/// </summary>
		private bool IsSingle()
		{
			if (this.panel != null)
			{
				if (Size.IsElRectCategory(this.panel.SizeType))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.panel.SingleMode == PipingCreatePanel.SingleModeFlag.Double)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.panel.SingleMode == PipingCreatePanel.SingleModeFlag.Single)
				{
					GC.KeepAlive(this);
					return true;
				}

				//用途の単線が引けるサイズで判定する
				Purpose purpose = null;
				uint purposeId = this.GetLayerPurposeID();
				if (purposeId != 0)
				{
					purpose = this.FindEntity(purposeId) as Purpose;
				}
				if (purpose != null)
				{
					double doubleMinimum = purpose.Option.GetDouble("DoubleMinimum", 0.0);
					if (this.panel.Size1 <= doubleMinimum)
					{
						GC.KeepAlive(this);
						return true;
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the size from the panel values, or the busduct table for fixed-size busducts,
		/// then the purpose size when that option is selected. Pipe and refrigerant sizes are
		/// completed from the subset and their inside diameters written back to the panel. Without
		/// a subset the size stays empty, which SetRoute rejects.
		/// </summary>
		private Size GetSize()
		{
			string category = null;
			Size size = new Size();
			PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
			if (partsSubSet != null)
			{
				category = null;
				if (partsSubSet.GetSizeCategory(ref category))
				{
					size.Category = category;
				}
				else if (partsSubSet.IsElectric() && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
				{
					size.Category = partsSubSet.Pipes[0].GetSizeType();
				}

				if (partsSubSet.IsElFixSizeBusduct())
				{
					if (!this.panel.GetBusductSize(size))
					{
						size.Set(new double[] { this.panel.Size1, this.panel.Size2, this.panel.Size3 });
					}
				}
				else
				{
					size.Set(new double[] { this.panel.Size1, this.panel.Size2, this.panel.Size3 });
				}

				//用途に合わせたサイズ
				if (this.panel.IsSelectedPurposeSize())
				{
					Size planSize = this.GetPurposePlanSize(partsSubSet);
					if (planSize != null)
					{
						size.Set(planSize);
					}
				}

				if (size.IsPipeType())
				{
					partsSubSet.FindPipeSize(size);
					this.panel.Size1 = size.Inside;
				}
				if (size.IsRefrigerantPipe2Type())
				{
					partsSubSet.FindPipeSize(size);
					this.panel.Size1 = size.GasInside;
					this.panel.Size2 = size.LiquidInside;
				}
				if (size.IsRefrigerantPipe3Type())
				{
					partsSubSet.FindPipeSize(size);
					this.panel.Size1 = size.GasInside;
					this.panel.Size2 = size.Gas2Inside;
					this.panel.Size3 = size.LiquidInside;
				}
				if (size.IsRectDuctType())
				{
					partsSubSet.UpdateRectDuctOutsize(size);
				}
			}

			GC.KeepAlive(this);
			return size;
		}

		/// <summary>
		/// Loads a source size into the panel. In plan mode for pipes and ducts the size box is
		/// unchecked when the size equals the purpose size. A size of the same type is converted to
		/// the subset's category; a round duct becomes rectangular for a rectangular subset;
		/// otherwise the nearest spiral duct size is used.
		/// </summary>
		private void SetSize(Size setSize)
		{
			if (setSize == null)
			{
				return;
			}

			string category = null;
			PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;

			if (Application.PlanMode && this.materialMode < 2)
			{
				//用途のサイズと同じ時はチェックを外す
				Size planSize = this.GetPurposePlanSize(partsSubSet);
				if (setSize.IsEquals(planSize, Size.GetSizeTable(this.DocumentSettings)))
				{
					this.panel.SizeCheckBoxChecked = false;
				}
				else
				{
					this.panel.SizeCheckBoxChecked = true;
				}
			}

			// Without a subset the category stays null, so only the check box part above runs.
			if (partsSubSet != null && !partsSubSet.GetSizeCategory(ref category))
			{
				category = null;
				if (partsSubSet.IsElectric() && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
				{
					category = partsSubSet.Pipes[0].GetSizeType();
				}
			}

			if (!string.IsNullOrEmpty(category))
			{
				if (Size.GetSizeType(category) == setSize.Type)
				{
					Size exchangedSize = setSize.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), category);
					if (exchangedSize.IsRectDuctType())
					{
						this.panel.Size1 = exchangedSize.W;
						this.panel.Size2 = exchangedSize.H;
						this.panel.Size3 = 0.0;
						this.panel.SetBusductSize();
					}
					else if (exchangedSize.IsCopperRefrigerantPipeCategory())
					{
						this.panel.Size1 = exchangedSize.Inside;
						this.panel.Size2 = 0.0;
						this.panel.Size3 = 0.0;
						this.panel.SetRefrigerantPipSize();
					}
					else if (exchangedSize.IsRefrigerantPipe2Type())
					{
						this.panel.Size1 = exchangedSize.GasInside;
						this.panel.Size2 = exchangedSize.LiquidInside;
						this.panel.Size3 = 0.0;
						this.panel.SetRefrigerantPipSize();
					}
					else if (exchangedSize.IsRefrigerantPipe3Type())
					{
						this.panel.Size1 = exchangedSize.GasInside;
						this.panel.Size2 = exchangedSize.Gas2Inside;
						this.panel.Size3 = exchangedSize.LiquidInside;
						this.panel.SetRefrigerantPipSize();
					}
					else
					{
						this.panel.Size1 = exchangedSize.Value1;
						this.panel.Size2 = 0.0;
						this.panel.Size3 = 0.0;
					}
				}
				else if (partsSubSet.IsRectDuct() && !setSize.IsRectDuctType() && setSize.IsDuctCategory())
				{
					//丸ダクトから角ダクトへ
					Size exchangedSize = setSize.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), category);
					this.panel.Size1 = exchangedSize.Value1;
					this.panel.Size2 = exchangedSize.Value2;
					this.panel.Size3 = 0.0;
				}
				else
				{
					Size nearSize = setSize.GetSpiralDuctCategoryNearSize();
					if (nearSize != null)
					{
						this.panel.Size1 = nearSize.Value1;
						this.panel.Size2 = 0.0;
						this.panel.Size3 = 0.0;
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the purpose's default size for the given subset, or for the panel's subset when
		/// null is passed; null when no subset, purpose or default size exists.
		/// </summary>
		private Size GetPurposePlanSize(PartsSubSet partsSubSet)
		{
			PartsSubSet targetPartsSubSet = partsSubSet;
			if (targetPartsSubSet == null)
			{
				targetPartsSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
				if (targetPartsSubSet == null)
				{
					return null;
				}
			}

			Purpose purpose = this.GetPurposeEntityOfLayer();
			if (purpose != null)
			{
				Size planSize = purpose.GetDefaultPlanSize(targetPartsSubSet);
				if (planSize != null)
				{
					GC.KeepAlive(this);
					return planSize;
				}
			}
			return null;
		}

		private Purpose GetPurposeEntityOfLayer()
		{
			uint purposeId = this.GetLayerPurposeID();
			if (purposeId == 0)
			{
				return null;
			}
			return this.FindEntity(purposeId) as Purpose;
		}

		#region ダイアログ関連

		/// <summary>
		/// Lists the parameters the reference dialog offers, in order: layer, parts subset, the
		/// size fields for the source's size kind, and the floor and height fields for vertical
		/// sources. A null or non-facility entity gives null.
		/// </summary>
		private List<ReferenceParameter> CreateReferenceParameter(DbEntity entity)
		{
			if (entity == null)
			{
				return null;
			}

			FacilityEntity fe = entity as FacilityEntity;
			if (fe == null)
			{
				return null;
			}

			ReferenceParameter p;

			List<ReferenceParameter> pList= new List<ReferenceParameter>();
			p = this.CreateReferenceParameter(entity, PrmCategoryName.Common, PrmName.LayerID);
			if (p != null)
			{
				pList.Add(p);
			}

			//コピー時に前の管の情報が適用されてしまうのを修正（作成時のみにする）
			bool notEnabled = fe.IsElectric() == false && Application.PlanMode == true;

			if ((fe.IsElectric() == false || fe.IsElPipe() || fe.IsElBusduct() || fe.IsElRack()) && !notEnabled)
			{
				//部材のパラメータを追加
				const string key = "PartsSubSet";
				p = this.CreateReferenceParameter(entity, key, key);
				if (p != null)
				{
					pList.Add(p);
				}
			}
			else if (fe.IsElCablePipe())
			{
				p = this.CreateReferenceParameter(entity, "PartsSubSet", "PartsSubSetElCableWiringMaterialID");
				if (p != null)
				{
					pList.Add(p);
				}
			}

			//サイズ
			if (fe.Size != null && fe.IsElCablePipe() == false)
			{
				if (fe.Size.IsRectDuctType())
				{
					if (fe.Size.IsDuctCategory())
					{
						//ダクト
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Duct_W);
						if (p != null)
						{
							pList.Add(p);
						}
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Duct_H);
						if (p != null)
						{
							pList.Add(p);
						}
					}
					else
					{
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.RackW);
						if (p != null)
						{
							pList.Add(p);
						}
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.RackH);
						if (p != null)
						{
							pList.Add(p);
						}
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.ElRackW);
						if (p != null)
						{
							pList.Add(p);
						}
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.ElRackH);
						if (p != null)
						{
							pList.Add(p);
						}
					}
				}
				else if (fe.Size.IsRefrigerantPipe2Type())
				{
					p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Pipe_Gas);
					if (p != null)
					{
						pList.Add(p);
					}
					p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Pipe_Liquid);
					if (p != null)
					{
						pList.Add(p);
					}
				}
				else if (fe.Size.IsRefrigerantPipe3Type())
				{
					p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Pipe_InGas);
					if (p != null)
					{
						pList.Add(p);
					}
					p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Pipe_OutGas);
					if (p != null)
					{
						pList.Add(p);
					}

					p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Pipe_3Liquid);
					if (p != null)
					{
						pList.Add(p);
					}
				}
				else
				{
					//通常配管
					p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.PipeSize);
					if (p != null)
					{
						pList.Add(p);
					}
				}
			}

			//Add指定高さを下フロア／上フロア／高さ１／高さ２の順で追加
			if (!notEnabled)
			{
				// Floor and height fields are offered only when the source has at least three
				// chained items and items 1 and 2 lie on a vertical line.
				if (fe.ChainedItems.Count > 2)
				{
					Point zVector = Point.ZVector;
					Point baseP1 = fe.ChainedItems[1].Point;
					Point baseP2 = fe.ChainedItems[2].Point;
					Point vector = baseP2 - baseP1;

					//Z方向の矢印ならば指定高さ
					if (vector.IsParallel(zVector))
					{
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.BaseFloorName1_Flow);
						if (p != null)
						{
							pList.Add(p);
						}
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.BaseFloorName2_Flow);
						if (p != null)
						{
							pList.Add(p);
						}
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Height1_Flow);
						if (p != null)
						{
							pList.Add(p);
						}
						p = this.CreateReferenceParameter(entity, PrmCategoryName.Route, PrmName.Height2_Flow);
						if (p != null)
						{
							pList.Add(p);
						}
					}
				}
			}

			GC.KeepAlive(this);
			return pList;
		}

		/// <summary>
		/// Applies the checked parameters in three passes. Layer and subset come first, so the
		/// panel's size type reflects the new subset. The second pass records which dimensions were
		/// chosen. The third sets sizes, floors and heights, keeping unchosen dimensions from the
		/// panel unless the size type changed. sizeType keeps the type from before the subset
		/// change for that comparison.
		/// </summary>
		private void SetReferenceParameter(List<ReferenceParameter> pList, DbEntity entity)
		{
			if (pList == null)
			{
				return;
			}
			if (entity == null)
			{
				return;
			}

			FacilityEntity fe = entity as FacilityEntity;
			if (fe == null)
			{
				return;
			}

			string sizeType = this.panel.SizeType;

			string layerKey = PrmCategoryName.Common + PrefixName.Parameter + PrmName.LayerID;     // "Common.LayerID";
			string partsSubSetKey = PrmCategoryName.PartsSubSet + PrefixName.Parameter + PrmCategoryName.PartsSubSet;      // "PartsSubSet.PartsSubSet";
			string partsSubSetElCableKey = "PartsSubSet.PartsSubSetElCableWiringMaterialID";

			string sizeKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.PipeSize;          // "Route.PipeSize";
			string sizeWKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Duct_W;           // "Route.Duct_W";
			string sizeRackWKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.RackW;        // "Route.RackW";
			string sizeElRackWKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.ElRackW;    // "Route.ElRackW";
			string sizeHKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Duct_H;           // "Route.Duct_H";
			string sizeRackHKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.RackH;        // "Route.RackH";
			string sizeElRackHKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.ElRackH;    // "Route.ElRackH";
			string sizeGasKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Pipe_Gas;       // "Route.Pipe_Gas";
			string sizeLiquidKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Pipe_Liquid; // "Route.Pipe_Liquid";
			string sizeInGasKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Pipe_InGas;   // "Route.Pipe_InGas";
			string sizeOutGasKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Pipe_OutGas; // "Route.Pipe_OutGas";
			string size3LiquidKey = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Pipe_3Liquid; // "Route.Pipe_3Liquid";

			//Add指定高さを下フロア／上フロア／高さ１／高さ２の順で追加
			string baseFloorName1Key = PrmCategoryName.Route + PrefixName.Parameter + PrmName.BaseFloorName1; // "Route.BaseFloorName1";
			string baseFloorName2Key = PrmCategoryName.Route + PrefixName.Parameter + PrmName.BaseFloorName2; // "Route.BaseFloorName2";
			string height1Key = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Height1;    // "Route.Height1";
			string height2Key = PrmCategoryName.Route + PrefixName.Parameter + PrmName.Height2;    // "Route.Height2";

			string string1 = null;
			string string2 = null;

			foreach (ReferenceParameter p in pList)
			{
				if (p.Check)
				{
					//共通
					if (p.Key == layerKey)
					{
						this.SetLayer(fe.LayerID);
					}
					//配管部品表
					if (p.Key == partsSubSetKey)
					{
						ContainerNode node = fe.GetContainerNode();
						if (node != null)
						{
							this.panel.PartsSubSetID = node.PartsSubSetID;
						}
					}
					else if (p.Key == partsSubSetElCableKey)
					{
						ContainerNode node = fe.GetContainerNode();
						if (node != null)
						{
							this.panel.PartsSubSetID = node.PartsSubSetID;
						}
					}
				}
			}

			bool isChangedW = false;
			bool isChangedH = false;
			bool isChangedGas = false;
			bool isChangedLiquid = false;
			bool isChangedInGas = false;
			bool isChangedOutGas = false;
			bool isChanged3Liquid = false;

			//参照する寸法を調べる
			foreach (ReferenceParameter p in pList)
			{
				if (p.Check)
				{
					if (p.Key == sizeWKey || p.Key == sizeRackWKey || p.Key == sizeElRackWKey)
					{
						isChangedW = true;
					}
					else if (p.Key == sizeHKey || p.Key == sizeRackHKey || p.Key == sizeElRackHKey)
					{
						isChangedH = true;
					}
					else if (p.Key == sizeGasKey)
					{
						isChangedGas = true;
					}
					else if (p.Key == sizeLiquidKey)
					{
						isChangedLiquid = true;
					}
					else if (p.Key == sizeInGasKey)
					{
						isChangedInGas = true;
					}
					else if (p.Key == sizeOutGasKey)
					{
						isChangedOutGas = true;
					}
					else if (p.Key == size3LiquidKey)
					{
						isChanged3Liquid = true;
					}
				}
			}

			// Records whether size 1 and size 2 were in swapped order before the sizes change;
			// compared with the state after the loop.
			bool before = this.panel.IsSwapSize1ToSize2(this.panel.SizeType, this.panel.Size1, this.panel.Size2);

			foreach (ReferenceParameter p in pList)
			{
				if (p.Check)
				{
					//サイズ
					if (p.Key == sizeKey)
					{
						if (fe.Size != null)
						{
							// Sources with unfixed size only uncheck the size box in plan mode and
							// leave the panel values alone.
							if (fe.UnfixedSize)
							{
								if (Application.PlanMode)
								{
									this.panel.SizeCheckBoxChecked = false;
								}
							}
							else
							{
								this.SetSize(fe.Size);
							}
						}
					}
					else if (p.Key == sizeWKey)
					{
						if (fe.Size != null)
						{
							if (fe.UnfixedSize)
							{
								if (Application.PlanMode)
								{
									this.panel.SizeCheckBoxChecked = false;
								}
							}
							else
							{
								if (Size.IsRectDuctCategory(this.panel.SizeType))
								{
									// Choosing only width keeps the panel's height. When the
									// subset changed type and height was not chosen, the source's
									// height is used instead; for example a source 500×250 with
									// only width chosen after a type change gives 500×250.
									double tmpH = this.panel.Size2;
									if (sizeType != this.panel.SizeType && isChangedH == false)
									{
										tmpH = fe.Size.Value2;
									}
									this.SetSize(fe.Size);
									this.panel.Size2 = tmpH;
								}
							}
						}
					}
					else if (p.Key == sizeHKey)
					{
						if (fe.Size != null)
						{
							if (fe.UnfixedSize)
							{
								if (Application.PlanMode)
								{
									this.panel.SizeCheckBoxChecked = false;
								}
							}
							else
							{
								if (Size.IsRectDuctCategory(this.panel.SizeType))
								{
									double tmpW = this.panel.Size1;
									if (sizeType != this.panel.SizeType && isChangedW == false)
									{
										tmpW = fe.Size.Value1;
									}
									this.SetSize(fe.Size);
									this.panel.Size1 = tmpW;
								}
							}
						}
					}
					else if (p.Key == sizeRackWKey || p.Key == sizeElRackWKey)
					{
						if (fe.Size != null && Size.IsElCategory(this.panel.SizeType))
						{
							double tmpH = this.panel.Size2;
							if (sizeType != this.panel.SizeType && isChangedH == false)
							{
								tmpH = fe.Size.Value2;
							}
							//フリー記述型じゃないとき
							PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
							ElRack elRack = fe as ElRack;
							Size sizeChange = new Size();
							sizeChange.Copy(fe.Size);

							//バスダクト関連の処理
							//部材先の寸法を基準に寸法を上書きする処理を追加
							if (elRack != null && partsSubSet != null && partsSubSet.IsElFixSizeBusduct())
							{
								sizeChange = Size.ExchangeBusductSize(partsSubSet.GetBusductSizeList(), sizeChange, elRack.GetBusductSideCoverSize());
							}

							//バスダクト継承処理ここまで

							this.SetSize(sizeChange);

							this.panel.SwapSize1ToSize2(this.panel.SizeType, this.panel.Size1, tmpH);
							this.panel.Size2 = tmpH;
						}
					}
					else if (p.Key == sizeRackHKey || p.Key == sizeElRackHKey)
					{
						if (fe.Size != null && Size.IsElCategory(this.panel.SizeType))
						{
							double tmpW = this.panel.Size1;
							if (sizeType != this.panel.SizeType && isChangedW == false)
							{
								tmpW = fe.Size.Value1;
							}
							//フリー記述型じゃないとき
							PartsSubSet partsSubSet = this.FindEntity(this.panel.PartsSubSetID) as PartsSubSet;
							ElRack elRack = fe as ElRack;
							Size sizeChange = new Size();
							sizeChange.Copy(fe.Size);

							//バスダクト関連の処理
							//部材先の寸法を基準に寸法を上書きする処理を追加
							if (elRack != null && partsSubSet != null && partsSubSet.IsElFixSizeBusduct())
							{
								sizeChange = Size.ExchangeBusductSize(partsSubSet.GetBusductSizeList(), sizeChange, elRack.GetBusductSideCoverSize());
							}


							this.SetSize(sizeChange);
							this.panel.SwapSize1ToSize2(this.panel.SizeType, tmpW, this.panel.Size2);
							this.panel.Size1 = tmpW;
													 //バスダクト継承処理ここまで
						}
					}
					else if (p.Key == sizeGasKey)
					{
						if (fe.Size != null)
						{
							if (fe.UnfixedSize)
							{
								if (Application.PlanMode)
								{
									this.panel.SizeCheckBoxChecked = false;
								}
							}
							else
							{
								if (Size.IsRefrigerantPipe2Category(this.panel.SizeType))
								{
									double gasTextValue = this.panel.Size2;
									if (sizeType != this.panel.SizeType && isChangedLiquid == false)
									{
										gasTextValue = fe.Size.GasInside;
									}
									this.SetSize(fe.Size); //追加寸法設定
									this.panel.Size2 = gasTextValue;
									this.panel.SetRefrigerantPipSize();//ダイレクトに外形にも入寸法を入れる
								}
							}
						}
					}
					else if (p.Key == sizeLiquidKey)
					{
						if (fe.Size != null)
						{
							if (fe.UnfixedSize)
							{
								if (Application.PlanMode)
								{
									this.panel.SizeCheckBoxChecked = false;
								}
							}
							else
							{
								if (Size.IsRefrigerantPipe2Category(this.panel.SizeType))
								{
									double liquidTextValue = this.panel.Size1;
									if (sizeType != this.panel.SizeType && isChangedGas == false)
									{
										liquidTextValue = fe.Size.LiquidInside;
									}
									this.SetSize(fe.Size);
									this.panel.Size1 = liquidTextValue;
									this.panel.SetRefrigerantPipSize();//ダイレクトに外形にも入寸法を入れる									
								}
							}
						}
					}
					else if (p.Key == sizeInGasKey)
					{
						if (fe.Size != null)
						{
							if (fe.UnfixedSize)
							{
								if (Application.PlanMode)
								{
									this.panel.SizeCheckBoxChecked = false;
								}
							}
							else
							{
								if (Size.IsRefrigerantPipe3Category(this.panel.SizeType))
								{
									double inGasTextValue = this.panel.Size2;
									double liquidTextValue = this.panel.Size3;
									if (sizeType != this.panel.SizeType)
									{
										if (isChangedOutGas == false)
										{
											inGasTextValue = fe.Size.GasInside;
										}
										if (isChanged3Liquid == false)
										{
											liquidTextValue = fe.Size.GasInside;
										}
									}
									this.SetSize(fe.Size);
									this.panel.Size2 = inGasTextValue;
									this.panel.Size3 = liquidTextValue;
									this.panel.SetRefrigerantPipSize();//ダイレクトに外形にも入寸法を入れる									

								}
							}
						}
					}
					else if (p.Key == sizeOutGasKey)
					{
						if (fe.Size != null)
						{
							if (fe.UnfixedSize)
							{
								if (Application.PlanMode)
								{
									this.panel.SizeCheckBoxChecked = false;
								}
							}
							else
							{
								if (Size.IsRefrigerantPipe3Category(this.panel.SizeType))
								{
									double outGasTextValue = this.panel.Size1;
									double liquidTextValue = this.panel.Size3;
									if (sizeType != this.panel.SizeType)
									{
										if (isChangedInGas == false)
										{
											outGasTextValue = fe.Size.Gas2Inside;
										}
										if (isChanged3Liquid == false)
										{
											liquidTextValue = fe.Size.Gas2Inside;
										}
									}
									this.SetSize(fe.Size);
									this.panel.Size1 = outGasTextValue;
									this.panel.Size3 = liquidTextValue;
									this.panel.SetRefrigerantPipSize();//ダイレクトに外形にも入寸法を入れる									
								}
							}
						}
					}
					else if (p.Key == size3LiquidKey)
					{
						if (fe.Size != null)
						{
							if (fe.UnfixedSize)
							{
								if (Application.PlanMode)
								{
									this.panel.SizeCheckBoxChecked = false;
								}
							}
							else
							{
								if (Size.IsRefrigerantPipe3Category(this.panel.SizeType))
								{
									double liquidTextValue = this.panel.Size1;
									double outGasTextValue = this.panel.Size2;
									if (sizeType != this.panel.SizeType)
									{
										if (isChangedInGas == false)
										{
											liquidTextValue = fe.Size.LiquidInside;
										}
										if (isChangedOutGas == false)
										{
											outGasTextValue = fe.Size.LiquidInside;
										}
									}
									this.SetSize(fe.Size);
									this.panel.Size1 = liquidTextValue;
									this.panel.Size2 = outGasTextValue;
								}
							}
						}
					}
					else if (p.Key == baseFloorName1Key)
					{
						// 下階
						string1 = null;
						// Floor names are copied only when the source gives a non-empty value;
						// heights are copied whenever the parameter exists.
						if (fe.GetParameter(p.Key1, ref string1) == true)
						{
							if (string.IsNullOrEmpty(string1) == false)
							{
								this.heightPanel.FloorName1 = string1;
							}
						}
					}
					else if (p.Key == baseFloorName2Key)
					{
						// 上階
						string2 = null;
						if (fe.GetParameter(p.Key1, ref string2) == true)
						{
							if (string.IsNullOrEmpty(string2) == false)
							{
								this.heightPanel.FloorName2 = string2;
							}
						}
					}
					else if (p.Key == height1Key)
					{
						//高さ１
						string string3 = null;
						if (fe.GetParameter(p.Key1, ref string3) == true)
						{
							this.heightPanel.HeightValue1 = StringConvert.ToDouble(string3);
						}
					}
					else if (p.Key == height2Key)
					{
						//高さ２
						string string4 = null;
						if (fe.GetParameter(p.Key1, ref string4) == true)
						{
							this.heightPanel.HeightValue2 = StringConvert.ToDouble(string4);
						}
					}
				}
			}

			// If the swap state changed for a category that allows swapping, the two sizes are
			// swapped back into the panel's order.
			bool after = this.panel.IsSwapSize1ToSize2(this.panel.SizeType, this.panel.Size1, this.panel.Size2);
			if (this.panel.IsSwapSizeCategory(this.panel.SizeType) && after != before)
			{
				this.panel.SwapSize1ToSize2(this.panel.SizeType);
			}
			GC.KeepAlive(this);
		}
		#endregion
		/// <summary>
		/// Material word for prompts and messages, one per mode; mode 0 and any unlisted value
		/// share the final default.
		/// </summary>
		private string GetMaterialMessage()
		{
			switch (this.materialMode)
			{
				case 1:
					return "ダクト";
				case 2:
					return "ケーブルラック";
				case 3:
					return "ケーブルダクト";
				case 4:
					return "レースウェイ";
				case 5:
					return "バスダクト";
				case 6:
					return "電線管";
				case 8:
					return "ケーブル";
				case 7:
					return "ケーブルラック等";
			}
			return "配管";
		}
		/// <summary>
		/// Builds the cursor tooltip: position against the building grid of the viewport, the
		/// height range, and the measured flow (pipes) or air volume (ducts) when a measured size
		/// is in use.
		/// </summary>
		private void UpdateToolTipText(SelectedPoint tempItem)
		{
			this.selectPoint.ToolTipText = "";

			Viewport viewport = tempItem.Viewport;
			if (viewport != null)
			{
				this.selectPoint.ToolTipText = this.selectPoint.ToolTipText + this.get_ArchiBaseLineList(viewport.ID).GetPositionText(tempItem.Point, 2) + "\n";
			}

			//高さ
			if (this.floorPanel != null)
			{
				string paraPlanHeight1 = "StaticSettings.Facility.VerticalPipingCreatePlanHeight1";
				double value_planHeight1 = DrawingSettings.GetDouble(paraPlanHeight1, -1500.0);
				string paraPlanHeight2 = "StaticSettings.Facility.VerticalPipingCreatePlanHeight2";
				double value_planHeight2 = DrawingSettings.GetDouble(paraPlanHeight2, 4000.0);
				this.selectPoint.ToolTipText = this.selectPoint.ToolTipText + StringConvert.ToStringFromHeight(this.floorPanel.BaseFloorName, value_planHeight1) + "～" + StringConvert.ToStringFromHeight(this.floorPanel.BaseFloorName, value_planHeight2);
			}
			else
			{
				this.selectPoint.ToolTipText = this.selectPoint.ToolTipText + StringConvert.ToStringFromHeight(this.heightPanel.FloorName1, this.heightPanel.HeightValue1) + "～" + StringConvert.ToStringFromHeight(this.heightPanel.FloorName2, this.heightPanel.HeightValue2);
			}

			int materialMode = this.materialMode;
			if (materialMode == 0)
			{
				//流量
				if (this.isSetFlowVolume)
				{
					double flowVolume = this.HvacMeasurePanel.FlowVolume;
					string str = " l/min";
					this.selectPoint.ToolTipText = this.selectPoint.ToolTipText + "\n" + flowVolume.ToString() + str;
				}
			}
			else if (materialMode == 1)
			{
				if (this.isSetAirVolume)
				{
					//ダクト風量
					double airVolume = this.HvacMeasurePanel.AirVolume;
					string str = " m³/h";
					this.selectPoint.ToolTipText = this.selectPoint.ToolTipText + "\n" + airVolume.ToString() + str;
				}
			}
			GC.KeepAlive(this);
		}

		#endregion

		#region その他メソッド読み書き
		#region 部材設定読み書き

		/// <summary>
		/// Key per plan/model mode, material mode and layer; for example mode 2 on layer 15 outside
		/// plan mode gives "PipingCreate.PartsSubSetID.2_15".
		/// </summary>
		private string GetKeyOfPartsSubSetID()
		{
			uint layerId = this.GetSelectedLayerID();
			if (Application.PlanMode)
			{
				const string BaseKeyTemplate_Plan = "PipingCreate.PlanPartsSubSetID.{0}_{1}";
				string k = string.Format(BaseKeyTemplate_Plan, this.materialMode, layerId);
				GC.KeepAlive(this);
				return k;
			}
			else
			{
				const string BaseKeyTemplate = "PipingCreate.PartsSubSetID.{0}_{1}";
				string k = string.Format(BaseKeyTemplate, this.materialMode, layerId);
				GC.KeepAlive(this);
				return k;
			}
		}

		/// <summary>
		/// Saves the subset under the layer key only in these cases: pipes outside plan mode, or in
		/// plan mode when both purpose and subset are refrigerant; rectangular ducts outside plan
		/// mode; and modes 2, 5 and 6. An unresolved subset ID is never saved.
		/// </summary>
		private void SavePartsSubSetID()
		{
			uint partsSubSetID = this.panel.PartsSubSetID;
			PartsSubSet partsSubSet = this.FindEntity(partsSubSetID) as PartsSubSet;
			if (partsSubSet != null)
			{
				bool isSave = true;
				switch (this.materialMode)
				{
					case 0: //配管
					{
						if (Application.PlanMode)
						{
							Purpose purpose = this.GetPurposeEntityOfLayer();
							if (purpose == null || !purpose.IsRefrigerantPipe() || !partsSubSet.IsRefrigerantPipe())
							{
								isSave = false;
							}
						}
						break;
					}
					case 1: //ダクト
					{
						if (Application.PlanMode || !partsSubSet.IsRectDuct())
						{
							isSave = false;
						}
						break;
					}
					default:
						if (this.materialMode != 2 && this.materialMode != 5 && this.materialMode != 6)
						{
							isSave = false;
						}
						break;
				}
				if (isSave)
				{
					this.Parameters.set_UInt32(this.GetKeyOfPartsSubSetID(), partsSubSetID);
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Modes 3, 4, 7 and 8 always get 0 because they are never saved; modes 0, 1, 2, 5 and 6
		/// read the layer key, defaulting to 0.
		/// </summary>
		private uint LoadPartsSubSetID()
		{
			if (this.materialMode >= 3 && this.materialMode != 5 && this.materialMode != 6)
			{
				return 0;
			}

			uint ret = this.Parameters.GetUInt32(this.GetKeyOfPartsSubSetID(), 0);

			GC.KeepAlive(this);
			return ret;
		}
		#endregion
		#region 断熱設定読み書き

		private string GetKeyOfInsulation()
		{
			uint layerId = this.GetSelectedLayerID();
			string k = string.Format("PipingCreate.Insulation.{0}_{1}", this.materialMode, layerId);
			GC.KeepAlive(this);
			return k;
		}

		private void SaveInsulation()
		{
			if (this.insulationAndFlowPanel != null)
			{
				string key = this.GetKeyOfInsulation();
				this.Parameters.set_Boolean(key + ".Attach", this.insulationAndFlowPanel.InsulationAttach);
				this.Parameters.set_Boolean(key + ".IsAuto", this.insulationAndFlowPanel.IsAutoInsulation);
				this.Parameters.set_Double(key + ".Thickness", this.insulationAndFlowPanel.InsulationThickness);
				this.Parameters.set_Boolean(key + ".Display", this.insulationAndFlowPanel.InsulationDisplay);
				this.insulationAndFlowPanel.AddHistoryFromCurrent();
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Missing values default to not attached, automatic, thickness 20 and displayed.
		/// </summary>
		private void LoadInsulation()
		{
			if (this.insulationAndFlowPanel != null)
			{
				string key = this.GetKeyOfInsulation();
				this.insulationAndFlowPanel.InsulationAttach = this.Parameters.GetBoolean(key + ".Attach", false);
				this.insulationAndFlowPanel.IsAutoInsulation = this.Parameters.GetBoolean(key + ".IsAuto", true);
				this.insulationAndFlowPanel.InsulationThickness = this.Parameters.GetDouble(key + ".Thickness", 20.0);
				this.insulationAndFlowPanel.InsulationDisplay = this.Parameters.GetBoolean(key + ".Display", true);

				GC.KeepAlive(this);
			}
		}
		#endregion
		#region 流向設定読み書き

		private string GetKeyOfFlow()
		{
			uint layerId = this.GetSelectedLayerID();
			string k = string.Format("PipingCreate.Flow.{0}_{1}", this.materialMode, layerId);
			GC.KeepAlive(this);
			return k;
		}
		private void SaveFlow()
		{
			if (this.insulationAndFlowPanel != null)
			{
				string key = this.GetKeyOfFlow();
				this.Parameters.set_Boolean(key + ".Display", this.insulationAndFlowPanel.FlowDisplay);
				GC.KeepAlive(this);
			}
		}
		private void LoadFlow()
		{
			if (this.insulationAndFlowPanel != null)
			{
				string key = this.GetKeyOfFlow();
				// Flow display defaults to off when nothing has been saved for this layer.
				this.insulationAndFlowPanel.FlowDisplay = this.Parameters.GetBoolean(key + ".Display", false);
				GC.KeepAlive(this);
			}
		}
		#endregion
		#region 電線管情報関連

		/// <summary>
		/// 指定容器の任意のノードがつながっているノードの情報に電線配管情報を設定する。
		/// </summary>
		/// <param name="container">電線配管情報を設定する容器を指定する。</param>
		/// <param name="connectID">任意のノードを指定する</param>
		/// <param name="connectNo"></param>
		private void SetElectricWireManagementInfos(Container container, uint connectID, short connectNo)
		{
			// Runs only for cable rack (2) and electrical pipe (6), and only when cables are set
			// on the panel.
			if (this.panel.MaterialMode != 2 && this.panel.MaterialMode != 6)
			{
				//電線管ケーブルラック以外は何もしない
				GC.KeepAlive(this);
				return;
			}

			//1本でも線が選択されていないときは何もしない
			List<Tuple<WiringMaterialInfo, string>> cables = this.panel.GetCables();
			if (cables == null || cables.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			ContainerNode node = null;
			// A zero connectID or a node with no connections stops here; a non-route node is
			// replaced by its first route node.
			if (connectID != 0)
			{
				node = container.GetNode(connectID);
				if (node != null && node.NodeCount > 0)
				{
					if (!node.IsRoute())
					{
						node = node.GetRouteNode(0);		// 配線情報を登録するルートは一つとみなす。
					}
				}
				else
				{
					GC.KeepAlive(this);
					return;
				}
			}

			if (node == null)
			{
				GC.KeepAlive(this);
				return;
			}

			FacilityEntity entity = this.FindEntity(node.ID) as FacilityEntity;

			if (entity == null)
			{
				GC.KeepAlive(this);
				return;
			}

			ValleLia.Entities.Facility.ElectricWireManagementInfos elInfosEntity = this.GetElectricWireManagementInfosEntity();
			uint layerId;
			string floorName = entity.BaseFloorName;
			layerId = entity.LayerID;

			List<Tuple<WiringMaterialInfo, string>> newCircuitGroup = new List<Tuple<WiringMaterialInfo, string>>();

			ValleLia.Tools.ElectricWireManagementInfos elInfos = elInfosEntity.Get();
			// Cables without a circuit group get a new unset circuit number. Each cable is
			// registered against the route's floor, layer and ID, and the panel receives the list
			// with the assigned groups so later runs reuse them.
			foreach (Tuple<WiringMaterialInfo, string> cable in cables)
			{
				string circuitGroup = cable.Item2;
				if (string.IsNullOrEmpty(circuitGroup))
				{
					circuitGroup = elInfos.GetNewNotSetCircuitNumber();
					newCircuitGroup.Add(new Tuple<WiringMaterialInfo, string>(cable.Item1, circuitGroup));
				}
				else
				{
					newCircuitGroup.Add(cable);
				}
				elInfos.AddRouteID(floorName, layerId, circuitGroup, cable.Item1.ID, entity.ID, 1);
			}

			elInfosEntity.Set(elInfos);
			this.panel.SetCables(newCircuitGroup);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 縦主管に対して作成した配管がつながっているとき（支管とみなして）断熱判定を行う
		/// </summary>
		/// <param name="routeID">縦主管のID</param>
		/// <param name="node">作成した配管が支管としてつながっているノード</param>
		/// <param name="commonAttribute">作成した配管の共通属性</param>
		private void SetInsulationPanelByConnct(uint routeID, ContainerNode node, FacilityCommonAttribute commonAttribute)
		{
			// Insulation is set on the joined node's entity only when the picked route is a route
			// with its insulation flag on.
			if (commonAttribute == null || node == null)
			{
				return;
			}

			FacilityEntity routeEnt = this.FindEntity(routeID) as FacilityEntity;
			if (routeEnt != null && routeEnt.IsRoute() && routeEnt.InsulationFlag)
			{
				SetInsulationEntity(this.FindEntity(node.ID) as FacilityEntity, commonAttribute);
				GC.KeepAlive(this);
			}
		}

		#endregion
		#endregion
	}
}
