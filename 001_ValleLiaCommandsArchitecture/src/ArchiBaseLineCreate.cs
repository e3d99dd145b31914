/*
 * Implements the interactive command that creates architectural grid lines (ArchiBaseLine) and
 * grid arcs (ArchiBaseLineArc) in three ways: from two picked points (or a centre, a start point
 * and a sweep angle for arcs), by converting selected lines or arcs (entity mode), or by adding
 * parallel copies at a fixed interval beside a chosen grid line (addition mode). The framework
 * calls the On* handlers, and the active selector stored in SelectItem decides which handlers run
 * next. Each preview first discards pending entities and pending name advances with
 * CancelUpdateEntities and panelName.CancelUpdateBaseLineNames, then rebuilds them. Confirmed
 * steps call FlushUpdateEntities and FlushUpdateBaseLineNames and push the previous names onto
 * onBackNameList so that OnBack can restore them. Three panels (display, name, shape) supply pen,
 * naming and balloon settings, and any change to them rebuilds the current preview.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using Line = ValleLia.Entities.General.Line;
using Arc = ValleLia.Entities.General.Arc;
using Circle = ValleLia.Entities.General.Circle;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 設計図：基準線コマンドクラス
	/// </summary>
	public class ArchiBaseLineCreate : Command
	{
		/// <summary>
		/// True when the command was started with cmd[3] == "Entity": existing lines or arcs are
		/// picked and converted instead of points being picked.
		/// </summary>
		bool isEntityMode;
		/// <summary>
		/// True when args[1] == "Add": the caller's selection is the base grid line, and the
		/// command ends instead of returning to base-line selection.
		/// </summary>
		bool isAddOnlyMode;
		/// <summary>
		/// Set while an entity-mode range selection is only previewed; OnEnter then confirms it,
		/// and an empty selection clears the flag.
		/// </summary>
		bool isRangeSelecting;
		/// <summary>
		/// cmd[3] or "", passed to both the name panel and the shape panel and to the context-menu
		/// copy of the name panel.
		/// </summary>
		string modeKey;
		/// <summary>
		/// Supplies the X/Y/arc/addition names, the mode flags (IsAddition, IsArcType,
		/// IsKeepEntity) and the reverse flags used for sorting.
		/// </summary>
		ArchiBaseLineCreateNamePanel panelName;
		/// <summary>
		/// Supplies the balloon text format, diameter, offsets, shown balloon ends and text type
		/// names.
		/// </summary>
		ArchiBaseLineCreateShapePanel panelShape;
		/// <summary>
		/// Supplies the pen colour, width and pattern, text and balloon colours, and the
		/// display-only and floating flags.
		/// </summary>
		ArchiBaseLineCreateDisplayPanel panelDisplay;
		/// <summary>
		/// Selector used in entity mode for the lines or arcs to convert.
		/// </summary>
		SelectEntity selectEntity;
		/// <summary>
		/// Point selector for point mode; its count (0, 1 or 2) is the step reached, and
		/// SetOperationMessage reads it.
		/// </summary>
		SelectPoint selectPoint;
		/// <summary>
		/// Latest hover point, copied in OnMovePoint so that OnParamChanged can rebuild the
		/// straight-line preview without a new mouse event.
		/// </summary>
		SelectedPoint tempSelectedPoint;
		/// <summary>
		/// Angle selector used as the third step of an arc, set up in OnSelectChangedPoint once two
		/// points are picked.
		/// </summary>
		SelectAngleOnPlane selectAngleOnPlane;
		/// <summary>
		/// Latest hover angle, kept for OnParamChanged.
		/// </summary>
		SelectedAngleOnPlane tempSelectedAngleOnPlane;
		/// <summary>
		/// Offset direction for addition mode, first taken from the base line's YVector and then
		/// replaced after each added line by the side actually chosen.
		/// </summary>
		Point baseVector;
		/// <summary>
		/// Direction selector for addition mode; its angle pitch is fixed to "180" in OnInitialize.
		/// </summary>
		SelectVector selectVector;
		/// <summary>
		/// Latest hover direction, kept for OnParamChanged.
		/// </summary>
		SelectedVector tempSelectedVector;
		/// <summary>
		/// Holds the single grid line that additions are measured from; after each added line it is
		/// replaced by the new line, so additions chain.
		/// </summary>
		SelectEntity selectEntityAddition;
		//
		List<OnBackArg> onBackArgList;
		/// <summary>
		/// Stack of the four panel names captured before each confirmed creation; OnBack pops one
		/// entry after Undo.
		/// </summary>
		List<OnBackNameArg> onBackNameList;
		/// <summary>
		/// Ribbon tab index saved when the design dropper starts, or -1 after it is cancelled;
		/// OnSpuitedEntity restores the tab only when it is 0 or above.
		/// </summary>
		int startedRibbonSelectedIndex;
		/// <summary>
		/// Message set by each Create* method just before it returns null, shown by callers when
		/// fewer entities than expected were made.
		/// </summary>
		string lastErrorString;
		
		/// <summary>
		/// Layer group key passed to both AddLayerPanel and SetLayerInitial.
		/// </summary>
		const string LayerInitialKey = "建築\\通り芯\\";

		/// <summary>
		/// 初期化
		/// </summary>
		public ArchiBaseLineCreate()
			: base()
		{
		}

		/// <summary>
		/// コマンドの選択状態の評価
		/// </summary>
		/// <param name="selectEntity"></param>
		/// <param name="status"></param>
		/// <param name="cmd3"></param>
		/// <param name="args"></param>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status, string cmd3, string[] args)
		{
			// The command always exists and starts enabled; only the "Point ... Add" form is
			// restricted.
			status.Exists = true;
			status.Enabled = true;
			// The Add form needs exactly one selected entity whose exact runtime type is
			// ArchiBaseLine, because OnInitialize takes the caller's selection as the base line; a
			// subclass instance or any other count disables it.
			if (cmd3 == "Point" && args.Length >= 2 && args[1] == "Add") {
				if (selectEntity.Count != 1 || (selectEntity.Count == 1 && selectEntity[0].Entity.GetType() != typeof(ArchiBaseLine))) {
					status.Enabled = false;
				}
			}
		}

		/// <summary>
		/// コマンド初期化
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			//レイヤグループのデフォルトを指定する
			AddLayerPanel(LayerPanelValueType.MixedGroup, LayerInitialKey, 7, 1, 6);
			//
			modeKey = "";
			// cmd[3] is optional; with fewer than four parts modeKey stays "" and point mode is
			// used.
			if (cmd.Length >= 4) {
				modeKey = cmd[3];
			}
			if (modeKey == "Entity") {
				isEntityMode = true;
			}
			// In the Add form the caller's selection object itself becomes selectEntityAddition;
			// in every other case the caller's selection is cleared and a fresh selector is used,
			// with range selection off so that exactly one base line is picked.
			if (args.Length >= 2 && args[1] == "Add") {
				//選択済みのエンティティを追加対象にする
				isAddOnlyMode = true;
				selectEntityAddition = selectEntity;
			} else {
				selectEntity.Clear();
				selectEntityAddition = new SelectEntity();
				//追加の基準選択では範囲選択を無効にする
				selectEntityAddition.EnabledSelectRange = false;
			}
			//
			//元に戻す文字列の履歴
			onBackNameList = new List<OnBackNameArg>();
			// Addition-mode undo records; OnBack reads them only while the direction selector is
			// active.
			onBackArgList = new List<OnBackArg>();
			//
			this.selectEntity = new SelectEntity();
			// Entity-mode selector; OnSelectingEntity filters the types it accepts.
			this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.Basic;
			//
			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Basic;
			// Points are checked against the current layer and base floor while they are picked.
			selectPoint.CheckLayerAndBaseFloor = true;
			//
			selectVector = new SelectVector();
			//方向指定の角度刻みは180°に固定
			selectVector.Panel.AnglePitch = "180";
			// The direction selector only has to tell one side of the base line from the other,
			// since the handlers compare each direction with baseVector and keep only its sign.
			selectVector.Panel.Search = false;
			//
			selectAngleOnPlane = new SelectAngleOnPlane();
			//
			tempSelectedPoint = new SelectedPoint();
			tempSelectedAngleOnPlane = new SelectedAngleOnPlane();
			tempSelectedVector = new SelectedVector();
			//表示
			panelDisplay = new ArchiBaseLineCreateDisplayPanel();
			// The pen, text and balloon lists below fill the display panel's choices.
			panelDisplay.ValueType = DesignPanelValueType.ArchiBaseLine;
			//線の色・幅・線種の一覧を与える
			panelDisplay.LineColors = Colors;
			panelDisplay.LineWidths = Widths;
			panelDisplay.LinePatterns = Patterns;
			//文字関連
			panelDisplay.TextColors = Colors;
			//気泡関連
			panelDisplay.BalloonColors = Colors;
			panelDisplay.BalloonWidths = Widths;
			//現在のレイヤ設定
			Layer layer = Layers.FindLayer(GetLayerID());
			// When the current layer is not found, the layer-panel defaults stand in as layer
			// colour, width and pattern.
			if (layer != null) {
				panelDisplay.LayerColor = layer.PenColor;
				panelDisplay.LayerWidth = layer.PenWidth;
				panelDisplay.LayerPattern = layer.PenPattern;
			} else {
				panelDisplay.LayerColor = (short)LayerPanel.DefaultLayerPenColor;
				panelDisplay.LayerWidth = (short)LayerPanel.DefaultLayerPenWidth;
				panelDisplay.LayerPattern = (short)LayerPanel.DefaultLayerPenPattern;
			}
			// The design dropper handler is attached before AddPanel, and ParamChanged right after
			// it.
			panelDisplay.DesignSpuitClicked += new EventHandler(OnDesignSpuitClicked);
			AddPanel(panelDisplay, 0, true);
			panelDisplay.ParamChanged += new EventHandler(OnParamChanged);
			//名称
			panelName = new ArchiBaseLineCreateNamePanel(modeKey, Settings, isAddOnlyMode);
			AddPanel(panelName, 20);
			panelName.RadioChanged += new EventHandler(OnRadioChanged);
			panelName.ParamChanged += new EventHandler(OnParamChanged);
			//形状
			panelShape = new ArchiBaseLineCreateShapePanel(modeKey, Settings);
			AddPanel(panelShape, 20);
			// Shape controls are enabled to match the name panel's addition and arc flags;
			// OnRadioChanged repeats this whenever those flags change.
			panelShape.SetEnableControl(panelName.IsAddition, panelName.IsArcType);
			panelShape.TextFormatSpuitButtonClick += new EventHandler(OnTextFormatSpuitButtonClick);
			panelShape.ParamChanged += new EventHandler(OnParamChanged);
			//
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// コマンド実行開始
		/// </summary>
		public override void OnStart()
		{
			// Selects the layer group under LayerInitialKey before any entity is created, because
			// every Create* method takes its layer from GetLayerID.
			SetLayerInitial(LayerInitialKey);
			//
			if (isAddOnlyMode) {
				// In the Add form the base line is already selected, so the command moves straight
				// to choosing a direction.
				StartAdditionBaseLine();
			} else if (isEntityMode) {
				// Entity mode previews the converted lines in their own colours.
				SelectItem = selectEntity;
				RubberColorInRubberEntities = true;
			} else if (panelName.IsAddition) {
				SelectItem = selectEntityAddition;
			} else {
				SelectItem = selectPoint;
			}
			SetOperationMessage();
		}

		/// <summary>
		/// コマンド実行終了
		/// </summary>
		public override void OnEnd()
		{
			selectEntity.Clear();
			selectEntityAddition.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 確定
		/// </summary>
		public override void OnEnter()
		{
			//遅延更新する必要がないことで即やりなおし
			CancelUpdateEntities();
			//遅延更新する必要がないことで即やりなおし
			panelName.CancelUpdateBaseLineNames();
			//
			if (isRangeSelecting) {
				// A previewed range selection is confirmed here; the layer/floor check can cancel
				// it before anything is created.
				if (SelectItem == selectEntity && selectEntity.Count >= 1) {
					if (CheckLayerIDAndFloor(null) != ErrorCanceling.NoCanceling) {
						return;
					}
					// Names are captured before creation here, so OnBack returns to the names as
					// they were before this batch.
					OnBackNameArg onBackNameArg = new OnBackNameArg(panelName.BaseLineXName, panelName.BaseLineYName,
						panelName.BaseLineAName, panelName.BaseLineName);
					DbEntities deleteEntities = new DbEntities();
					// Passing deleteEntities collects the source entity of each grid line that was
					// built; the sources are deleted only when the keep option is off.
					DbEntities entities = CreateArchiBaseLines(selectEntity, deleteEntities);
					if (!panelName.IsKeepEntity) {
						foreach (DbEntity deleteEntity in deleteEntities.Values) {
							deleteEntity.Delete();
						}
					}
					// A shortfall against the selection count means at least one Create* call
					// returned null; only the last error message is shown.
					int count = selectEntity.Count;
					if (entities.Count < count) {
						Application.Message.Error(lastErrorString);
					}
					FlushUpdateEntities();
					selectEntity.Clear();
					isRangeSelecting = false;
					panelName.FlushUpdateBaseLineNames();
					onBackNameList.Add(onBackNameArg);
					SetOperationMessage();
					return;
				}
			}
			// Enter while choosing a direction ends the current addition chain: its undo records
			// and base selection are dropped, and the command either ends (Add form) or waits for
			// a new base line.
			if (SelectItem == selectVector) {
				onBackArgList.Clear();
				selectEntityAddition.Clear();
				if (isAddOnlyMode) {
					CommandEnd();
					return;
				}
				SelectItem = selectEntityAddition;
				SetOperationMessage();
			} else {
				CommandEnd();
			}
		}

		/// <summary>
		/// 評価
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is disabled after the first point of a line or arc is picked, so a
			// half-specified shape cannot be confirmed.
			if (!isEntityMode && selectPoint.Count >= 1) {
				status.Enabled = false;
			} else {
				status.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// アンドゥ
		/// </summary>
		public override void OnBack()
		{
			// Addition-mode undo goes through onBackArgList, one record per added line, which is
			// pushed in OnSelectVector.
			if (panelName.IsAddition && SelectItem == selectVector) {
				CancelUpdateEntities();
				panelName.CancelUpdateBaseLineNames();
				//
				if (onBackArgList.Count != 0) {
					int last = onBackArgList.Count - 1;
					// An UndoRubber record undoes the last added line and puts its base line, base
					// point, direction and name back, so the next addition starts from where the
					// undone one started.
					if (onBackArgList[last].backMode == BackMode.UndoRubber) {
						Undo();
						DbEntities entities = new DbEntities();
						entities.Add(onBackArgList[last].baseEntity);
						selectEntityAddition.Clear();
						Viewport baseViewport = onBackArgList[last].baseViewport;
						Layout baseLayout = onBackArgList[last].baseLayout;
						selectEntityAddition.Add(entities, baseLayout, baseViewport);
						Point lastBaseVector = onBackArgList[last].baseVector;
						Point lastBasePoint = onBackArgList[last].basePoint;
						selectVector.SetBasePoint(DrawingMode.Model, lastBasePoint, lastBaseVector);
						string lastBaseLineName = onBackArgList[last].baseLineName;
						panelName.BaseLineName = lastBaseLineName;
					} else {
						selectEntityAddition.Clear();
						selectVector.SetBasePoint(DrawingMode.Model);
					}
					// The record is popped only after it has been applied.
					onBackArgList.RemoveAt(last);
				} else {
					// With no records left, Back leaves direction selection: it ends the Add form,
					// or else returns to picking a base line.
					selectEntityAddition.Clear();
					if (isAddOnlyMode) {
						CommandEnd();
					} else {
						SelectItem = selectEntityAddition;
					}
				}
			} else if (SelectItem == selectAngleOnPlane) {
				// Back during the angle step drops the second arc point and returns to point
				// picking.
				CancelUpdateEntities();
				panelName.CancelUpdateBaseLineNames();
				//
				selectPoint.Back();
				SelectItem = selectPoint;
			} else {
				// With nothing flushed yet, Back ends the command; otherwise it undoes the last
				// flush and restores the names saved before it.
				if (FlushCount == 0) {
					CommandEnd();
				} else {
					Undo();
					if (onBackNameList.Count > 0) {
						int backIndex = onBackNameList.Count - 1;
						string lastBaseLineXName = onBackNameList[backIndex].baseLineXName;
						panelName.BaseLineXName = lastBaseLineXName;
						string lastBaseLineYName = onBackNameList[backIndex].baseLineYName;
						panelName.BaseLineYName = lastBaseLineYName;
						string lastBaseLineAName = onBackNameList[backIndex].baseLineAName;
						panelName.BaseLineAName = lastBaseLineAName;
						string lastBaseLineName = onBackNameList[backIndex].baseLineName;
						panelName.BaseLineName = lastBaseLineName;
						int removeIndex = onBackNameList.Count - 1;
						onBackNameList.RemoveAt(removeIndex);
					}
				}
			}
			SetOperationMessage();
		}

		/// <summary>
		/// アンドゥの評価
		/// </summary>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [ユーザー] 項目を選択（拾った図面）
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Entity mode accepts only the exact types checked here, so subclasses are refused;
			// arc type takes only Arc.
			if (isEntityMode) {
				if (panelName.IsArcType) {
					if (entity.GetType() == typeof(Arc)) {
						GC.KeepAlive(this);
						return true;
					}
				} else {
					if (entity.GetType() == typeof(Line)
					    || entity.GetType() == typeof(InterimLine)
					    || entity.GetType() == typeof(Xline)) {
						GC.KeepAlive(this);
						return true;
					}
					// A Polyline counts as a straight line only when it has exactly two points,
					// the same condition SortLineEntities uses to read its endpoints.
					if (entity.GetType() == typeof(Polyline) && (entity as Polyline).Count == 2) {
						GC.KeepAlive(this);
						return true;
					}
				}
			} else {
				// Outside entity mode, entity selection is only used to pick the base grid line
				// for addition.
				if (entity.GetType() == typeof(ArchiBaseLine)) {
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// [ユーザー] 選択内容の変更
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// Any earlier preview is discarded first, so both the preview path and the confirm
			// path start from a clean state.
			CancelUpdateEntities();
			panelName.CancelUpdateBaseLineNames();
			if (isEntityMode) {
				// A range selection is marked by the first item's SelectMethod; such a selection
				// is only previewed, without collecting deletions or flushing, and OnEnter
				// confirms it.
				if (isRangeSelecting || (selectEntity.Count >= 1 && selectEntity[0].Method == SelectedEntity.SelectMethod.ExtraRangeToExclude)) {
					//範囲選択をクリック、エンターで確定、バックで範囲選択の解除
					if (selectEntity.Count == 0) {
						isRangeSelecting = false;
					} else {
						DbEntities temps = CreateArchiBaseLines(selectEntity, null);
						int count = selectEntity.Count;
						if (temps.Count < count) {
							Application.Message.Error(lastErrorString);
						}
						if (!isRangeSelecting) {
							isRangeSelecting = true;
						}
					}
				} else {
					// A click selection is converted at once: sources are deleted unless kept, the
					// result is flushed, the names are recorded, and the selection is cleared for
					// the next pick.
					if (selectEntity.Count >= 1) {
						if (CheckLayerIDAndFloor(null) == ErrorCanceling.NoCanceling) {
							OnBackNameArg onBackNameArg = new OnBackNameArg(panelName.BaseLineXName, panelName.BaseLineYName,
								panelName.BaseLineAName, panelName.BaseLineName);
							DbEntities deleteEntities = new DbEntities();
							DbEntities entities = CreateArchiBaseLines(selectEntity, deleteEntities);
							if (!panelName.IsKeepEntity) {
								foreach (DbEntity deleteEntity in deleteEntities.Values) {
									deleteEntity.Delete();
								}
							}
							int count = selectEntity.Count;
							if (entities.Count < count) {
								Application.Message.Error(lastErrorString);
							}
							FlushUpdateEntities();
							panelName.FlushUpdateBaseLineNames();
							onBackNameList.Add(onBackNameArg);
						}
						selectEntity.Clear();
						isRangeSelecting = false;
					} else if (selectEntity.Count == 0) {
						isRangeSelecting = false;
					}
				}
			} else {
				// In point and addition modes a change of entity selection means a base line may
				// now be selected; StartAdditionBaseLine acts only when exactly one is.
				StartAdditionBaseLine();
			}
			SetOperationMessage();
		}

		/// <summary>
		/// [ユーザー] 操作パネルのパラメータが変更された
		/// </summary>
		public override void OnChangedTrackerParam()
		{
		}

		/// <summary>
		/// [ユーザー] 一時点の座標（画面もしくはSelectPointで指定した）
		/// </summary>
		/// <param name="tempItem"></param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// The hover point is stored even when no preview is drawn, so OnParamChanged can use
			// it later.
			tempSelectedPoint.Copy(tempItem);
			// Arcs need two fixed points before their preview, which OnMoveAngleOnPlane draws; a
			// line previews from the first fixed point to the cursor.
			if (selectPoint.Count == 1 && !panelName.IsArcType) {
				CancelUpdateEntities();
				panelName.CancelUpdateBaseLineNames();
				CreateArchiBaseLine(selectPoint[0], tempItem);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [ユーザー] 一時点が確定前の状態に戻った
		/// </summary>
		public override void OnLeavePoint()
		{
			CancelUpdateEntities();
			panelName.CancelUpdateBaseLineNames();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [ユーザー] 選択座標の変更
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// With the points cleared, the pending preview is dropped and the selector's base
			// point is reset.
			if (selectPoint.Count == 0) {
				CancelUpdateEntities();
				panelName.CancelUpdateBaseLineNames();
				selectPoint.SetBasePoint();
			} else if (selectPoint.Count == 1) {
				//基点確定と同時に線の座標にする
				Point point = selectPoint[selectPoint.Count - 1].Point;
				selectPoint.SetBasePoint(point);
				// ShowNoReviseRubber is switched on only for arcs, while their second point is
				// picked.
				if (panelName.IsArcType) {
					selectPoint.ShowNoReviseRubber = true;
				} else {
					selectPoint.ShowNoReviseRubber = false;
				}
			} else if (selectPoint.Count == 2) {
				// For an arc, the two points become the centre and the start direction: the angle
				// plane is centred on the first point, its axis is that point's Normal, and its
				// zero direction is the unit vector toward the second point.
				if (panelName.IsArcType) {
					Point p1 = selectPoint[0].Point;
					Point vect = selectPoint[1].Point - p1;
					Point up = vect.UnitVector();
					Point cen = selectPoint[0].Point;
					Point axis = selectPoint[0].Normal;
					selectAngleOnPlane.SetPlane(DrawingMode.Model, cen, axis, up, 0, SelectAngleOnPlane.AngleRangeMode.None);
					SelectItem = selectAngleOnPlane;
				} else {
					CancelUpdateEntities();
					panelName.CancelUpdateBaseLineNames();
					// A line is created from the two points and confirmed at once; the names are
					// captured after creation and before the flush, and the points are reset for
					// the next line.
					if (CreateArchiBaseLine(selectPoint[0], selectPoint[1]) != null) {
						FlushUpdateEntities();
						string lastBaseLineName = panelName.BaseLineName;
						string lastBaseLineAName = panelName.BaseLineAName;
						string lastBaseLineYName = panelName.BaseLineYName;
						string lastBaseLineXName = panelName.BaseLineXName;
						OnBackNameArg onBackNameArg = new OnBackNameArg(lastBaseLineXName, lastBaseLineYName, lastBaseLineAName, lastBaseLineName);
						panelName.FlushUpdateBaseLineNames();
						onBackNameList.Add(onBackNameArg);
					} else {
						Application.Message.Error(lastErrorString);
					}
					selectPoint.Clear();
					selectPoint.SetBasePoint();
				}
			}
			SetOperationMessage();
		}

		/// <summary>
		/// [ユーザー] 仮の方向
		/// </summary>
		/// <param name="tempItem"></param>
		public override void OnMoveVector(SelectedVector tempItem)
		{
			// Keeps the hover direction for OnParamChanged.
			tempSelectedVector.Copy(tempItem);
			//遅延更新する必要がないことで即やりなおし
			CancelUpdateEntities();
			//遅延更新する必要がないことで即やりなおし
			panelName.CancelUpdateBaseLineNames();
			//
			Point vector = baseVector;
			// The preview goes to whichever side of the base line the pointer is on. Valvavan product
			// below zero means the opposite side.
			if (Point.Valvavan(tempItem.Vector, baseVector) < 0) {
				vector.Reverse();
			}
			// Only the sign of Point.Valvavan between the hover direction and baseVector is used,
			// so baseVector or its reverse is passed on, never the hover direction itself.
			ArchiBaseLine baseEntity = (ArchiBaseLine)selectEntityAddition[0].Entity;
			Viewport baseViewport = selectEntityAddition[0].Viewport;
			CreateArchiBaseLine(baseEntity, baseViewport, vector);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [ユーザー] 仮の方向が確定前になった
		/// </summary>
		public override void OnLeaveVector()
		{
			//遅延更新する必要がないことで即やりなおし
			CancelUpdateEntities();
			//遅延更新する必要がないことで即やりなおし
			panelName.CancelUpdateBaseLineNames();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [ユーザー] 選択した方向
		/// </summary>
		/// <param name="item"></param>
		public override void OnSelectVector(SelectedVector item)
		{
			//遅延更新する必要がないことで即やりなおし
			CancelUpdateEntities();
			//
			if (CheckLayerIDAndFloor(null) == ErrorCanceling.NoCanceling) {
				//遅延更新する必要がないことで即やりなおし
				panelName.CancelUpdateBaseLineNames();
				//
				ArchiBaseLine baseEntity = (ArchiBaseLine)selectEntityAddition[0].Entity;
				// Same side choice as in OnMoveVector, so the confirmed line matches the last
				// preview.
				Point vector = baseVector;
				if (Point.Valvavan(item.Vector, baseVector) < 0) {
					vector.Reverse();
				}
				Viewport baseViewport = selectEntityAddition[0].Viewport;
				// A null result, for example in a viewport bar with display-only checked, leaves
				// the chain unchanged and reports lastErrorString.
				ArchiBaseLine addEntity = CreateArchiBaseLine(baseEntity, baseViewport, vector);
				if (addEntity != null) {
					//再描画
					FlushUpdateEntities();
					// The undo record holds the base line with its layout and viewport and the old
					// baseVector, taken before baseVector is overwritten below.
					Layout baseLayout = selectEntityAddition[0].Layout;
					onBackArgList.Add(new OnBackArg(baseEntity, addEntity.BaseLineName, item.BasePoint, baseVector,
						baseLayout, baseViewport));
					// The chosen side becomes the new baseVector, so the next hover compares
					// against the direction last used.
					baseVector = vector;
					//
					Point addOffset = baseVector * panelName.AdditionInterval;
					// The direction selector's base point moves one interval along the new
					// direction; for example, with a unit baseVector (0,1,0) and an interval of
					// 6000, a base point at y=0 moves to y=6000.
					Point basePoint = item.BasePoint + addOffset;
					DbEntities toVectorEntities = new DbEntities();
					toVectorEntities.Add(addEntity);
					selectEntityAddition.Clear();
					// The new line becomes the single base line, so the next addition is measured
					// from it and lands two intervals from the original.
					selectEntityAddition.Add(toVectorEntities, CurrentLayout, baseViewport);
					selectVector.SetBasePoint(DrawingMode.Model, basePoint, baseVector);
					//基準線追加が成功していないと軸名が順次でずれない
					string lastBaseLineName = panelName.BaseLineName;
					string lastBaseLineAName = panelName.BaseLineAName;
					string lastBaseLineYName = panelName.BaseLineYName;
					string lastBaseLineXName = panelName.BaseLineXName;
					OnBackNameArg onBackNameArg = new OnBackNameArg(lastBaseLineXName, lastBaseLineYName,
						lastBaseLineAName, lastBaseLineName);
					panelName.FlushUpdateBaseLineNames();
					onBackNameList.Add(onBackNameArg);
				} else {
					Application.Message.Error(lastErrorString);
				}
				SetOperationMessage();
			}
		}

		/// <summary>
		/// [ユーザー] 一時角度
		/// </summary>
		public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
		{
			// The sweep comes from the hover angle; the centre and the start point stay
			// selectPoint[0] and selectPoint[1].
			tempSelectedAngleOnPlane.Copy(tempItem);
			//遅延更新する必要がないことで即やりなおし
			CancelUpdateEntities();
			//遅延更新する必要がないことで即やりなおし
			panelName.CancelUpdateBaseLineNames();
			//
			double angle = tempItem.Angle;
			//弧表示に差し替え
			CreateArchiBaseLineArc(selectPoint[0], selectPoint[1], angle);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [ユーザー] 一時角度が確定前の状態に戻った
		/// </summary>
		public override void OnLeaveAngleOnPlane()
		{
			//遅延更新する必要がないことで即やりなおし
			CancelUpdateEntities();
			//遅延更新する必要がないことで即やりなおし
			panelName.CancelUpdateBaseLineNames();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [ユーザー] 選択角度
		/// </summary>
		/// <param name="item"></param>
		public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
		{
			//遅延更新する必要がないことで即やりなおし
			CancelUpdateEntities();
			//
			if (CheckLayerIDAndFloor(null) == ErrorCanceling.NoCanceling) {
				//遅延更新する必要がないことで即やりなおし
				panelName.CancelUpdateBaseLineNames();
				//
				double angle = item.Angle;
				//
				if (CreateArchiBaseLineArc(selectPoint[0], selectPoint[1], angle) != null) {
					// The arc is confirmed, and the names are captured after creation and before
					// the flush.
					FlushUpdateEntities();
					string lastBaseLineName = panelName.BaseLineName;
					string lastBaseLineAName = panelName.BaseLineAName;
					string lastBaseLineYName = panelName.BaseLineYName;
					string lastBaseLineXName = panelName.BaseLineXName;
					OnBackNameArg onBackNameArg = new OnBackNameArg(lastBaseLineXName, lastBaseLineYName, lastBaseLineAName, lastBaseLineName);
					panelName.FlushUpdateBaseLineNames();
					onBackNameList.Add(onBackNameArg);
				} else {
					Application.Message.Error(lastErrorString);
				}
				//
				selectPoint.Clear();
				// Whether creation worked or failed, the arc points are cleared and the command
				// returns to picking a new centre.
				selectPoint.SetBasePoint();
				SelectItem = selectPoint;
				SetOperationMessage();
			}
		}

		/// <summary>
		/// [ユーザー] スポイトをクリックした要素
		/// </summary>
		/// <param name="key"></param>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			// The design dropper accepts any entity; OnSpuitedEntity reads what it can.
			if (key == "ArchiBaseLineCreate.Design") {
				GC.KeepAlive(this);
				return true;
			}
			// The text dropper accepts text, route text, circles and grid lines or arcs; `is` also
			// accepts subclasses of these.
			if(key == "ArchiBaseLineCreate.TextSetting"){
				if(entity is Text){
					GC.KeepAlive(this);
					return true;
				}
				if (entity is RouteInfomationText) {
					return true;
				}
				if (entity is Circle) {
					return true;
				}
				if (entity is ArchiBaseLine) {
					return true;
				}
				if (entity is ArchiBaseLineArc) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// [ユーザー] スポイトで選択した
		/// </summary>
		/// <param name="key"></param>
		/// <param name="entity"></param>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			if (key == "ArchiBaseLineCreate.Design") {
				// Both keys set panel state and finally clear the dropper button.
				ArchiBaseLineCreateDisplayPanel p = panelDisplay;
				if (p != null) {
					// isFond records that width and pattern came from a single-pen source, so that
					// layer fallbacks below use the layer's single-pen values.
					bool isFond = false;
					//
					SingleLine sl = entity as SingleLine;
					// Text and balloon settings reset to 0 first, so only a grid line or grid arc
					// source gives them values.
					panelDisplay.TextColor = 0;
					panelDisplay.BalloonColor = 0;
					panelDisplay.BalloonWidth = 0;
					//
					if (sl != null) {
						// SingleLine sources give their single-pen width and pattern.
						panelDisplay.LineColor = sl.PenColor;
						panelDisplay.LineWidth = sl.SinglePenWidth;
						panelDisplay.LinePattern = sl.SinglePenPattern;
						//最初の見つかった設定があれば以後の処理は行わない
						isFond = true;
						//スポイトされたら色変更ボタンは切り替える
						panelDisplay.SpuitButtonChecked = false;
					} else {
						// Facility entities give single-pen values only when they are single in
						// the current viewport; otherwise their normal pen values.
						FacilityEntity fEntity = entity as FacilityEntity;
						if (fEntity != null) {
							panelDisplay.LineColor = fEntity.PenColor;
							//現在のビューポートの値を優先する
							if (CurrentViewport != null && fEntity.IsSingle(CurrentViewport.ID)) {
								// Single-pen values for the current viewport take precedence here.
								panelDisplay.LineWidth = fEntity.SinglePenWidth;
								panelDisplay.LinePattern = fEntity.SinglePenPattern;
								//最初の見つかった設定があれば以後の処理は行わない
								isFond = true;
							} else {
								panelDisplay.LineWidth = fEntity.PenWidth;
								panelDisplay.LinePattern = fEntity.PenPattern;
							}
							//スポイトされたら色変更ボタンは切り替える
							panelDisplay.SpuitButtonChecked = false;
						} else {
							Entity entEntity = entity as Entity;
							if (entEntity != null) {
								panelDisplay.LineColor = entEntity.PenColor;
								panelDisplay.LineWidth = entEntity.PenWidth;
								panelDisplay.LinePattern = entEntity.PenPattern;
								//
								ArchiBaseLine basel = entity as ArchiBaseLine;
								// Grid lines and grid arcs also give their text and balloon
								// colours and balloon width.
								ArchiBaseLineArc basela = entity as ArchiBaseLineArc;
								if (basel != null) {
									panelDisplay.TextColor = basel.TextColor;
									panelDisplay.BalloonColor = basel.BalloonColor;
									panelDisplay.BalloonWidth = basel.BalloonWidth;
								}
								if (basela != null) {
									panelDisplay.TextColor = basela.TextColor;
									panelDisplay.BalloonColor = basela.BalloonColor;
									panelDisplay.BalloonWidth = basela.BalloonWidth;
								}
								//スポイトされたら色変更ボタンは切り替える
								panelDisplay.SpuitButtonChecked = false;
							}
						}
					}
					//
					if (panelDisplay.UseDisplayDesign) {
						//「レイヤ色」にするためレイヤ色を保存する
						Entity eEntity = entity as Entity;
						// With UseDisplayDesign, each zero value is replaced with the source's
						// layer value; for grid sources, a zero text or balloon colour then takes
						// the line colour and a zero balloon width takes the line width.
						if(eEntity != null){
							// Line colour comes from the layer pen colour alone, whatever isFond
							// is.
							if(panelDisplay.LineColor == 0){
								panelDisplay.LineColor = eEntity.LayerPenColor;
							}
							if (panelDisplay.LineWidth == 0) {
								if (!isFond) {
									panelDisplay.LineWidth = eEntity.LayerPenWidth;
								} else {
									panelDisplay.LineWidth = eEntity.LayerSinglePenWidth;
								}
							}
							if (panelDisplay.LinePattern == 0) {
								if (!isFond) {
									panelDisplay.LinePattern = eEntity.LayerPenPattern;
								} else {
									panelDisplay.LinePattern = eEntity.LayerSinglePenPattern;
								}
							}
							// The grid line and grid arc fallbacks are the same and run on their
							// own type checks.
							ArchiBaseLineArc baseArd = entity as ArchiBaseLineArc;
							if(entity is ArchiBaseLine){
								if(panelDisplay.TextColor == 0){
									panelDisplay.TextColor = panelDisplay.LineColor;
								}
								if(panelDisplay.BalloonColor == 0){
									panelDisplay.BalloonColor = panelDisplay.LineColor;
								}
								if(panelDisplay.BalloonWidth == 0){
									panelDisplay.BalloonWidth = panelDisplay.LineWidth;
								}
							}
							if(baseArd != null){
								if(panelDisplay.TextColor == 0){
									panelDisplay.TextColor = panelDisplay.LineColor;
								}
								if(panelDisplay.BalloonColor == 0){
									panelDisplay.BalloonColor = panelDisplay.LineColor;
								}
								if(panelDisplay.BalloonWidth == 0){
									panelDisplay.BalloonWidth = panelDisplay.LineWidth;
								}
							}
						}
					}
					//リボンはウィンドウの追加化削除が発生するのでスポイト中に操作パレットを操作する必要がある
					int spuitingIndex = startedRibbonSelectedIndex;
					// The saved ribbon tab is reselected and the display panel's ribbon item and
					// dropdown are shown again after picking.
					if (spuitingIndex >= 0) {
						Application.MainForm.RibbonSelectedIndex = spuitingIndex;
					}
					if (RibbonPage != null) {
						Forms.RibbonItem item = RibbonPage.GetRibbonItem(p);
						if (item != null) {
							item.ShowRibbonItemForm();
						}
					}
					p.ShowDropDown();
				}
				// The dropper button is cleared even when panelDisplay is null.
				panelDisplay.SpuitButtonChecked = false;
			} else if (key == "ArchiBaseLineCreate.TextSetting") {
				// isSet makes the first matching type win, in this order: Text,
				// RouteInfomationText, Circle, ArchiBaseLine, ArchiBaseLineArc.
				bool isSet = false;
				Text baseText = entity as Text;
				if (baseText != null) {
					// The panel's format is read, changed and written back as a whole.
					TextFormatSetting format = panelShape.BalloonTextFormat;
					format.FamilyName = baseText.FontName;
					//
					if (baseText.ScaleModePaper) {
						format.TextSize = baseText.Size;
					} else {
						// A text not in paper scale mode has its size turned into a
						// current-viewport size: for example, Size 3 with StandardScale 2 and
						// TransformScale 0.5 gives 3 × 2 × 0.5 = 3.
						double size = baseText.Size * baseText.StandardScale;
						format.TextSize = CurrentViewport.TransformScale * size;
					}
					//
					format.Magnification = baseText.FontRatio;
					format.Bold = baseText.Bold;
					format.Italic = baseText.Italic;
					format.Space = baseText.CharVacancy;
					format.LineSpace = baseText.LineVacancy;
					format.LeftRightMargin = baseText.HorizontalMargin;
					format.TopBottomMargin = baseText.VerticalMargin;
					panelShape.BalloonTextFormat = format;
					isSet = true;
				}
				RouteInfomationText baseRit = entity as RouteInfomationText;
				//文字更新はない場合
				if (!isSet && baseRit != null) {
					// Route text is read exactly like Text and only when no Text matched.
					TextFormatSetting format = panelShape.BalloonTextFormat;
					format.FamilyName = baseRit.FontName;
					//
					if (baseRit.ScaleModePaper) {
						format.TextSize = baseRit.Size;
					} else {
						// Same size conversion as for Text.
						double size = baseRit.Size * baseRit.StandardScale;
						format.TextSize = CurrentViewport.TransformScale * size;
					}
					//
					format.Magnification = baseRit.FontRatio;
					format.Bold = baseRit.Bold;
					format.Italic = baseRit.Italic;
					format.Space = baseRit.CharVacancy;
					format.LineSpace = baseRit.LineVacancy;
					format.LeftRightMargin = baseRit.HorizontalMargin;
					format.TopBottomMargin = baseRit.VerticalMargin;
					panelShape.BalloonTextFormat = format;
					isSet = true;
				}
				//円の場合は直径
				Circle baseCircle = entity as Circle;
				//文字更新はない場合
				if (!isSet && baseCircle != null) {
					//
					if (CurrentViewport != null) {
						// A circle sets only the balloon diameter, scaled by the current viewport;
						// with no current viewport nothing changes, but the circle still counts as
						// the match.
						double diameter = CurrentViewport.TransformScale * baseCircle.Diameter;
						panelShape.BalloonDiameter = diameter;
					}
					isSet = true;
				}
				//基準線の文字設定は設定する
				uint vid = CurrentViewportID;
				// Grid lines are read through their per-viewport values for the current viewport
				// ID.
				ArchiBaseLine basel = entity as ArchiBaseLine;
				//文字更新はない場合
				if (!isSet && basel != null) {
					// Only family, size, magnification, bold, italic and space are copied; line
					// space and margins keep their panel values.
					TextFormatSetting format = panelShape.BalloonTextFormat;
					format.FamilyName = basel.TextFamilyName;
					format.TextSize = basel.get_TextSize(vid);
					format.Magnification = basel.get_TextMagnification(vid);
					format.Bold = basel.TextBold;
					format.Italic = basel.TextItalic;
					format.Space = basel.get_TextSpace(vid);
					panelShape.BalloonTextFormat = format;
					//
					double diameter = basel.get_BalloonRadius(vid) * 2;
					// The entity stores a radius and the panel takes a diameter, so the radius is
					// doubled.
					panelShape.BalloonDiameter = diameter;
					//
					if (basel.get_BalloonOffsetS(vid) > basel.get_BalloonOffsetE(vid)) {
						// The larger of the start and end balloon offsets becomes the single panel
						// offset.
						panelShape.BalloonOffset = basel.get_BalloonOffsetS(vid);
					} else {
						panelShape.BalloonOffset = basel.get_BalloonOffsetE(vid);
					}
					//通常はTop/BottomとLeft/Rightの分あり
					if (!panelName.IsAddition && !panelName.IsArcType) {
						// The text type goes to the type name used by the current mode: X or Y by
						// the line's orientation in the current viewport, arc type in arc mode,
						// otherwise addition.
						if (basel.IsTopBottom(CurrentViewport)) {
							ArchiBaseLine.TextTypes xValue = basel.get_TextType(vid);
							panelShape.BalloonXTypeName = xValue.ToString();
						} else {
							ArchiBaseLine.TextTypes yValue = basel.get_TextType(vid);
							panelShape.BalloonYTypeName = yValue.ToString();
						}
					} else if (panelName.IsArcType) {
						ArchiBaseLine.TextTypes aValue = basel.get_TextType(vid);
						panelShape.BalloonATypeName = aValue.ToString();
					} else if (panelName.IsAddition) {
						ArchiBaseLine.TextTypes value = basel.get_TextType(vid);
						panelShape.BalloonTypeName = value.ToString();
					}
					isSet = true;
				}
				//基準線の弧の文字設定は設定する
				ArchiBaseLineArc arc = entity as ArchiBaseLineArc;
				//文字更新はない場合
				if (!isSet) {
					// When nothing matched and the entity is not a grid arc, the method returns
					// without clearing the text dropper button.
					if (arc == null) {
						GC.KeepAlive(this);
						return;
					}
					TextFormatSetting format = panelShape.BalloonTextFormat;
					format.FamilyName = arc.TextFamilyName;
					format.TextSize = arc.get_TextSize(vid);
					format.Magnification = arc.get_TextMagnification(vid);
					format.Bold = arc.TextBold;
					format.Italic = arc.TextItalic;
					format.Space = arc.get_TextSpace(vid);
					panelShape.BalloonTextFormat = format;
					//
					double diameter = arc.get_BalloonRadius(vid) * 2;
					panelShape.BalloonDiameter = diameter;
					//
					if (arc.get_BalloonOffsetS(vid) > arc.get_BalloonOffsetE(vid)) {
						panelShape.BalloonOffset = arc.get_BalloonOffsetS(vid);
					} else {
						panelShape.BalloonOffset = arc.get_BalloonOffsetE(vid);
					}
					//通常はTop/BottomとLeft/Rightの分あり
					if (!panelName.IsAddition && !panelName.IsArcType) {
						if (arc.IsTopBottom(CurrentViewport)) {
							ArchiBaseLineArc.TextTypes xValue = arc.get_TextType(vid);
							panelShape.BalloonXTypeName = xValue.ToString();
						} else {
							ArchiBaseLineArc.TextTypes yValue = arc.get_TextType(vid);
							panelShape.BalloonYTypeName = yValue.ToString();
						}
					} else if (panelName.IsArcType) {
						ArchiBaseLineArc.TextTypes aValue = arc.get_TextType(vid);
						panelShape.BalloonATypeName = aValue.ToString();
					} else if (panelName.IsAddition) {
						ArchiBaseLineArc.TextTypes value = arc.get_TextType(vid);
						panelShape.BalloonTypeName = value.ToString();
					}
				}
				// Cleared after any successful text pick.
				panelShape.TextFormatSpuitButtonChecked = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [ユーザー] スポイトをキャンセルする
		/// </summary>
		/// <param name="key"></param>
		public override void OnCancelSpuitEntity(string key)
		{
			// Each key clears only its own dropper button.
			if (key == "ArchiBaseLineCreate.Design") {
				panelDisplay.SpuitButtonChecked = false;
			}
			if (key == "ArchiBaseLineCreate.TextSetting") {
				panelShape.TextFormatSpuitButtonChecked = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 「コンテキストメニュー」を開いた
		/// </summary>
		/// <param name="contextForm"></param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context menu gets a new name panel copied from panelName through
			// InitContextPanel.
			ContextPanel panel = new ContextPanel();
			//コンテキストメニュー用に作成
			ArchiBaseLineCreateNamePanel nPanel = new ArchiBaseLineCreateNamePanel(modeKey, Settings, isAddOnlyMode);
			nPanel.InitContextPanel(panelName);
			panel.AddControl(nPanel);
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// レイヤが変更されたイベント
		/// </summary>
		public override void OnLayerChanged()
		{
			// Refreshes the layer pen values in the display panel; when the layer is not found
			// they stay as before.
			if (panelDisplay != null) {
				Layer layer = Layers.FindLayer(GetLayerID());
				if (layer != null) {
					panelDisplay.LayerColor = layer.PenColor;
					panelDisplay.LayerWidth = layer.PenWidth;
					panelDisplay.LayerPattern = layer.PenPattern;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 操作メッセージを刷新する
		/// </summary>
		void SetOperationMessage()
		{
			// The message follows the mode and the step reached; in addition mode it changes only
			// while the base or direction selector is active.
			if (isEntityMode) {
				if (panelName.IsArcType) {
					OperationMessage = "Choose an arc to replace with a grid line (arc)";
				} else {
					OperationMessage = "Choose a straight line to replace with a grid line";
				}
			} else if (panelName.IsAddition) {
				if(SelectItem == selectEntityAddition){
					OperationMessage = "Choose a gaid line as it becomes the base";
				} else if (SelectItem == selectVector) {
					OperationMessage = "Specify direction to add grid line";
				}
			} else if (panelName.IsArcType) {
				// With an arc, the point count tells the step: centre, then start point, then end
				// (the angle step).
				if (selectPoint.Count == 0) {
					OperationMessage = "Specify center point of grid line (arc)";
				} else if (selectPoint.Count == 1) {
					OperationMessage = "Specify start point of grid line (arc)";
				} else if (selectPoint.Count == 2) {
					OperationMessage = "Specify end point of grid line (arc)";
				}
			} else {
				if (selectPoint.Count == 0) {
					OperationMessage = "Specify start point of grid line";
				} else if (selectPoint.Count == 1) {
					OperationMessage = "Specify end point of grid line";
				}
			}
		}

		/// <summary>
		/// 基準線を所望の形状で作成する
		/// </summary>
		/// <param name="selectEntity"></param>
		/// <param name="deleteEntities"></param>
		DbEntities CreateArchiBaseLines(SelectEntity selectEntity, DbEntities deleteEntities)
		{
			// Collects each created entity; deleteEntities may be null for previews, in which case
			// no sources are gathered.
			DbEntities temps = new DbEntities();
			if (panelName.IsArcType) {
				// Arcs are processed in radius order (see SortArcEntities).
				TagArc[] tagArcs = SortArcEntities(selectEntity);
				double bArcRad = 0;
				int i = 0;
				for (; i < tagArcs.Length; i++) {
					// When an arc has nearly the same radius as the one before it,
					// panelName.SetPrevBaseLineAName is called before it is named; bArcRad is
					// updated even when creation fails.
					if (i > 0 && Calc.IsNearValue(tagArcs[i].Arc.Radius, bArcRad)) {
						panelName.SetPrevBaseLineAName();
					}
					TagArc selectTArc = tagArcs[i];
					// A null result skips the arc without stopping the loop, so the others are
					// still created.
					ArchiBaseLineArc temp = CreateArchiBaseLineArc(selectTArc, selectTArc.Viewport);
					if (temp != null) {
						temps.Add(temp);
						if (deleteEntities != null) {
							deleteEntities.Add(tagArcs[i].Entity);
						}
					}
					bArcRad = tagArcs[i].Arc.Radius;
				}
			} else {
				// Lines are processed X group first, then Y group, each ordered (see
				// SortLineEntities).
				TagLine[] tagLines = SortLineEntities(selectEntity);
				int i = 0;
				for (; i < tagLines.Length; i++) {
					TagLine selectTLine = tagLines[i];
					// Only lines that were successfully converted have their source queued for
					// deletion.
					ArchiBaseLine temp = CreateArchiBaseLine(selectTLine, selectTLine.Viewport);
					if (temp != null) {
						temps.Add(temp);
						if (deleteEntities != null) {
							deleteEntities.Add(tagLines[i].Entity);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return temps;
		}

		/// <summary>
		/// 基準線のベクトルの向きを取得する
		/// </summary>
		/// <param name="baseLine"></param>
		/// <param name="baseViewport"></param>
		/// <param name="vector"></param>
		/// <param name="basePoint"></param>
		/// <returns></returns>
		bool GetEntityVector(TagLine baseLine, Viewport baseViewport, ref Point vector, ref Point basePoint)
		{
			// isS and isE receive the parallel-direction results from the IsParallel calls; their
			// XOR decides whether the section-view normal is reversed.
			bool isS = false, isE = false;
			// The vector starts as the line's own vector; a zero-length line takes its midpoint as
			// base point, and any other line takes the point Line.ProjectXY returns for
			// Point.Empty.
			vector = baseLine.Vector;
			if (Calc.IsNearZero(baseLine.Line.Length())) {
				Point point = baseLine.Line.Middle;
				basePoint = point;
			} else {
				Point temp = Point.Empty;
				Point point = baseLine.Line.ProjectXY(temp);
				basePoint = point;
			}
			// A viewport normal with near-zero Z is treated as a section view.
			Point n = baseViewport.Normal;
			if (Calc.IsNearZero(n.Z)) {
				// In a section view only vectors for which IsNearXY holds go on; the error text
				// callers show calls this the Z-axis direction.
				if (vector.IsNearXY()) {
					//断面図の場合は、ベクトルはビューの項目にするのがよい
					Matrix matrix = baseViewport.TransformMatrix;
					// The line direction is moved into view coordinates so that it can be compared
					// with the view's axes.
					Point vectorToTransform = vector * matrix;
					bool isChange = false;
					Point vector1 = Point.ZVector;
					Point yVector = baseViewport.YVector;
					// The vector is accepted only in one of two viewport setups: the viewport's
					// YVector parallel to Z with the line along the view's Y axis, or the
					// viewport's Vector parallel to Z with the line along the view's X axis.
					if (yVector.IsParallel(vector1, ref isE)) {
						Point vector2 = - Point.YVector;
						if (vectorToTransform.IsParallelXY(vector2, ref isS)) {
							isChange = true;
						}
					}
					if (!isChange) {
						Point vector3 = Point.ZVector;
						Point vector5 = baseViewport.Vector;
						if (vector5.IsParallel(vector3, ref isE)) {
							Point vector4 = - Point.XVector;
							if (vectorToTransform.IsParallelXY(vector4, ref isS)) {
								isChange = true;
							}
						}
					}
					// Neither setup matched, so no grid line can be made from this line in this
					// view.
					if (!isChange) {
						GC.KeepAlive(this);
						return false;
					}
					// The grid line direction becomes the viewport normal, reversed when exactly
					// one of isS and isE is set, and the base point is the line's midpoint.
					Point n1 = baseViewport.Normal;
					vector = n1;
					if (isS ^ isE) {
						vector.Reverse();
					}
					Point p = baseLine.Line.Middle;
					basePoint = p;
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			// In a non-section view the reverse rule applies: vectors for which IsNearXY holds are
			// refused.
			if (vector.IsNearXY()) {
				GC.KeepAlive(this);
				return false;
			}
			//平面に投影する
			Point t1 = vector.UnitVectorXY();
			// Accepted vectors are projected onto the XY plane as a unit vector.
			vector = t1;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 直線要素を並べ替える
		/// </summary>
		/// <param name="ents"></param>
		/// <returns></returns>
		TagLine[] SortLineEntities(SelectEntity ents)
		{
			// Builds a TagLine for each selected entity (plus one more for each cross-style
			// InterimLine), splits them into an X group and a Y group, and orders each group.
			TagLine tOfLin, temple;
			TagLine[] swList, ofLinList;
			List<TagLine> rsList = new List<TagLine>();
			DbEntity ent1;
			// Each selected entity gives a TagLine; an unsupported type, or a Polyline without
			// exactly two points, gives a TagLine with no line data.
			for (int j = 0; j < ents.Count; j++) {
				tOfLin = new TagLine();
				ent1 = ents[j].Entity;
				tOfLin.Entity = ent1;
				tOfLin.Viewport = ents[j].Viewport;
				// Line and two-point Polyline: the endpoints are used as they are.
				if (ent1.GetType() == typeof(Line)) {
					Line eLin = (Line)ent1;
					Point pt11 = eLin.StartPoint;
					tOfLin.Line.S = pt11;
					Point pt12 = eLin.EndPoint;
					tOfLin.Line.E = pt12;
					Point vect = tOfLin.Line.Vector;
					tOfLin.Vector = vect;
				} else if (ent1.GetType() == typeof(Polyline)) {
					Polyline pLin = (Polyline)ent1;
					if (pLin.Count == 2) {
						Point pt1 = pLin.StartPoint;
						Point pt2 = pLin.EndPoint;
						tOfLin.Line.S = pt1;
						tOfLin.Line.E = pt2;
						Point vect = tOfLin.Line.Vector;
						tOfLin.Vector = vect;
					}
				} else if (ent1.GetType() == typeof(Xline)) {
					// An Xline has no end point, so a point 1000 units along its vector gives the
					// direction; IsXlineE marks that end as unbounded, so no length is stored for
					// it, and IsXlineS copies IsBoth.
					Xline xLin = (Xline)ent1;
					Point p1 = xLin.BasePoint;
					tOfLin.Line.S = p1;
					Point p2V = xLin.Vector * 1000;
					Point p2 = xLin.BasePoint + p2V;
					tOfLin.Line.E = p2;
					Point vect = tOfLin.Line.Vector;
					tOfLin.Vector = vect;
					tOfLin.IsXlineS = xLin.IsBoth;
					tOfLin.IsXlineE = true;
				} else if (ent1.GetType() == typeof(InterimLine)) {
					// An InterimLine is read either as a bounded segment (Normal style) or as a
					// construction line like Xline.
					InterimLine iLin = (InterimLine)ent1;
					if (iLin.Style == InterimLine.StyleFlags.Normal) {
						Point pt1 = iLin.StartPoint;
						tOfLin.Line.S = pt1;
						Point pt2 = iLin.EndPoint;
						tOfLin.Line.E = pt2;
						Point vect = tOfLin.Line.Vector;
						tOfLin.Vector = vect;
						// A cross-line InterimLine adds a second TagLine for its other stroke.
						// That TagLine has no Entity, so it is never deleted; it shares the
						// Viewport of the selected entity.
						if (iLin.IsCrossLine) {
							temple = new TagLine();
							temple.Viewport = ents[j].Viewport;
							Point pt3 = iLin.StartPoint2;
							temple.Line.S = pt3;
							Point pt4 = iLin.EndPoint2;
							temple.Line.E = pt4;
							Point vect2 = temple.Line.Vector;
							temple.Vector = vect2;
							rsList.Add(temple);
						}
					} else {
						// Non-Normal InterimLine: built like Xline, and a cross line adds its
						// second stroke along YVector.
						Point p1 = iLin.BasePoint;
						tOfLin.Line.S = p1;
						Point p2V = iLin.Vector * 1000;
						Point p2 = iLin.BasePoint + p2V;
						tOfLin.Line.E = p2;
						Point vect = tOfLin.Line.Vector;
						tOfLin.Vector = vect;
						tOfLin.IsXlineS = iLin.IsBoth;
						tOfLin.IsXlineE = true;
						if (iLin.IsCrossLine) {
							temple = new TagLine();
							temple.Viewport = ents[j].Viewport;
							Point p3 = iLin.BasePoint;
							temple.Line.S = p3;
							Point p4V = iLin.YVector * 1000;
							Point p4 = iLin.BasePoint + p4V;
							temple.Line.E = p4;
							Point vect2 = temple.Line.Vector;
							temple.Vector = vect2;
							temple.IsXlineS = iLin.IsBoth;
							temple.IsXlineE = true;
							rsList.Add(temple);
						}
					}
				}
				// The main TagLine is added after any second stroke, so the stroke comes first in
				// rsList.
				rsList.Add(tOfLin);
			}
			ofLinList = rsList.ToArray();
			int ofLinCnt = ofLinList.Length;
			// swList is filled from both ends: X entries from index 0 upward and Y entries from
			// the top index downward, so the Y entries end up in reverse pick order before
			// sorting.
			swList = new TagLine[ofLinCnt];
			//X系列をY系列より前しなくてはならない
			int xIndex = 0;
			// With a single entry no grouping or sorting is needed.
			if(ofLinCnt > 1){
				int i;
				int yIndex = ofLinCnt;
				//X系列を前にもっていく
				i = 0;
				for(; i < ofLinCnt; i++){
					temple = ofLinList[i];
					// The direction from E to S is moved into view coordinates before
					// IsArchiBaseLineXType decides the group.
					Point vectS = temple.Line.S - temple.Line.E;
					Viewport viewport = ofLinList[i].Viewport;
					if(viewport != null){
						Matrix matrix = viewport.TransformMatrix;
						vectS *= matrix;
					}
					if(vectS.IsArchiBaseLineXType()){
						xIndex++;
						swList[xIndex -1] = ofLinList[i];
					} else {
						// For example, with picks a(X), b(Y), c(Y): swList becomes [a, c, b] and
						// xIndex is 1.
						yIndex--;
						swList[yIndex] = ofLinList[i];
					}
				}
				Point toMax = new Point();
				Point toMin = new Point();
				int maxX = 0;
				i = 0;
				//X系列を並び変える
				for(; i < ofLinCnt;){
					// Exchange sort: each position i is compared with every later position j in
					// the same group, and the two swap when the test holds; maxX = i + 1 makes i
					// advance by one each pass.
					if(i < xIndex){
						maxX = i + 1;
						int j = maxX;
						for(; j < xIndex; j++){
							Math.Line sLine = swList[i].Line;
							Viewport s2 = swList[i].Viewport;
							if(s2 != null){
								Matrix lastMatrix = s2.TransformMatrix;
								sLine *= lastMatrix;
							}
							Math.Line tLine = swList[j].Line;
							Viewport t2 = swList[j].Viewport;
							if(t2 != null){
								Matrix matrix = t2.TransformMatrix;
								tLine *= matrix;
							}
							// X group: each line is keyed by the X of the endpoint with the larger
							// Y (in view coordinates); for example, top ends at X=5 and X=2 swap,
							// giving ascending X.
							if(sLine.S.Y > sLine.E.Y){
								toMax = sLine.S;
							} else {
								toMax = sLine.E;
							}
							if(tLine.S.Y > tLine.E.Y){
								toMin = tLine.S;
							} else {
								toMin = tLine.E;
							}
							//左回してY系列の左下から見て時計回りになる（左から上は正になる）
							int rValue = 0;
							if(toMax.X > toMin.X){
								rValue = 1;
							}
							// IsXReverse flips the test, giving descending order; equal keys then
							// also swap.
							if(((panelName.IsXReverse ? 1 : 0) ^ rValue) == 1){
								TagLine temple2 = swList[i];
								swList[i] = swList[j];
								swList[j] = temple2;
							}
						}
					} else {
						// Y group: positions from xIndex to the end are sorted the same way by the
						// Y of the endpoint with the smaller X.
						maxX = i + 1;
						int j = maxX;
						for(; j < ofLinCnt; j++){
							Math.Line sLine = swList[i].Line;
							Viewport s2 = swList[i].Viewport;
							if(s2 != null){
								Matrix lastMatrix = s2.TransformMatrix;
								sLine *= lastMatrix;
							}
							Math.Line tLine = swList[j].Line;
							Viewport t2 = swList[j].Viewport;
							if(t2 != null){
								Matrix matrix = t2.TransformMatrix;
								tLine *= matrix;
							}
							if(sLine.S.X < sLine.E.X){
								toMax = sLine.S;
							} else {
								toMax = sLine.E;
							}
							if(tLine.S.X < tLine.E.X){
								toMin = tLine.S;
							} else {
								toMin = tLine.E;
							}
							//左回しY系列の左下から見て時計回りになる（下から右は正になる）
							int rValue = 0;
							if(toMax.Y > toMin.Y){
								rValue = 1;
							}
							// IsYReverse flips the Y order just as IsXReverse flips the X order.
							if(((panelName.IsYReverse ? 1 : 0) ^ rValue) == 1){
								TagLine temple2 = swList[i];
								swList[i] = swList[j];
								swList[j] = temple2;
							}
						}
					}
					i = maxX;
				}
			} else {
				// With zero or one entry the list is returned as built.
				swList = rsList.ToArray();
			}
			GC.KeepAlive(this);
			return swList;
		}

		/// <summary>
		/// 弧要素を半径順に並べ替える
		/// </summary>
		/// <param name="ents"></param>
		/// <returns></returns>
		TagArc[] SortArcEntities(SelectEntity ents)
		{
			TagArc tOfArc, temple;
			TagArc[] swList, ofArcList;
			List<TagArc> rsList = new List<TagArc>();
			DbEntity ent1;
			// Each selected entity gives a TagArc; only Arc entities fill its geometry.
			for (int j = 0; j < ents.Count; j++) {
				tOfArc = new TagArc();
				ent1 = ents[j].Entity;
				tOfArc.Entity = ent1;
				tOfArc.Viewport = ents[j].Viewport;
				if (ent1.GetType() == typeof(Arc)) {
					Arc eAr = (Arc)ent1;
					Point center = eAr.CenterPoint;
					tOfArc.Arc.Center = center;
					Point vect = eAr.Vector;
					tOfArc.Arc.Vector = vect;
					Point normal = eAr.Normal;
					tOfArc.Arc.Normal = normal;
					tOfArc.Arc.Radius = eAr.Radius;
					tOfArc.Arc.StartAngle = eAr.StartAngle;
					tOfArc.Arc.SweepAngle = eAr.SweepAngle;
				}
				rsList.Add(tOfArc);
			}
			ofArcList = rsList.ToArray();
			int ofArcCnt = ofArcList.Length;
			// Exchange sort by radius: ascending normally, descending when IsReverse is set; for
			// example, radii 30, 10, 20 become 10, 20, 30.
			if (ofArcCnt > 1) {
				int i = 0;
				for (; i < ofArcCnt; i++) {
					int jt = i + 1;
					int j = jt;
					for (; j < ofArcCnt; j++) {
						Math.Arc lArc = ofArcList[i].Arc;
						Math.Arc tArc = ofArcList[j].Arc;
						int rVal = 0;
						if (lArc.Radius > tArc.Radius) {
							rVal = 1;
						}
						if (((panelName.IsReverse ? 1 : 0) ^ rVal) == 1) {
							temple = ofArcList[i];
							ofArcList[i] = ofArcList[j];
							ofArcList[j] = temple;
						}
					}
				}
				// The array is sorted in place, so both branches return the same array.
				swList = ofArcList;
			} else {
				swList = ofArcList;
			}
			GC.KeepAlive(this);
			return swList;
		}

		/// <summary>
		/// 基準線を所望の線で作成する
		/// </summary>
		/// <param name="baseEntity"></param>
		/// <param name="baseViewport"></param>
		/// <param name="baseVector"></param>
		/// <returns></returns>
		ArchiBaseLine CreateArchiBaseLine(ArchiBaseLine baseEntity, Viewport baseViewport, Point baseVector)
		{
			// A line cannot be added in a viewport bar when display-only is checked or the base
			// line is hidden by default.
			if (baseViewport.IsViewportBar) {
				if (panelDisplay.IsOnlyDrawView || baseEntity.DefaultHide) {
					lastErrorString = "Cannot add grid line checked in \"display only drawing view\" in around view.";
					return null;
				}
			}
			// The new line keeps the base line's direction and moves its base point by baseVector
			// × AdditionInterval, so it is parallel at that distance.
			ArchiBaseLine newEntity = (ArchiBaseLine)CreateEntity(typeof(ArchiBaseLine));
			Point vector = baseEntity.Vector;
			//
			Point addOffset = baseVector * panelName.AdditionInterval;
			Point basePoint = baseEntity.BasePoint + addOffset;
			newEntity.Vector = vector;
			newEntity.BasePoint = basePoint;
			newEntity.LayerID = GetLayerID();
			newEntity.PenColor = panelDisplay.LineColor;
			newEntity.PenWidth = panelDisplay.LineWidth;
			newEntity.PenPattern = panelDisplay.LinePattern;
			newEntity.TextColor = panelDisplay.TextColor;
			newEntity.BalloonColor = panelDisplay.BalloonColor;
			newEntity.BalloonWidth = panelDisplay.BalloonWidth;
			// The name is taken from the addition sequence, while X/Y naming is used for picked or
			// converted lines.
			newEntity.BaseLineName = panelName.CreateNextBaseLineName();
			TextFormatSetting format = panelShape.BalloonTextFormat;
			newEntity.TextFamilyName = format.FamilyName;
			newEntity.TextBold = format.Bold;
			newEntity.TextItalic = format.Italic;
			//
			uint[] ids = baseEntity.GetManualedViewportIDs();
			int i;
			// Manual settings are copied for every viewport in which the base line has them: point
			// lengths and size/shape settings are handled separately, each only when that kind was
			// set manually.
			for (i = 0; i < ids.Length; i++) {
				uint viewportID = ids[i];
				if (baseEntity.get_ManualedPoint(viewportID)) {
					newEntity.set_LengthS(viewportID, baseEntity.get_LengthS(viewportID));
					newEntity.set_LengthE(viewportID, baseEntity.get_LengthE(viewportID));
				}
				if (baseEntity.get_ManualedSize(viewportID)) {
					newEntity.set_ShowFloating(viewportID, baseEntity.get_ShowFloating(viewportID));
					newEntity.set_ShowShape(viewportID, baseEntity.get_ShowShape(viewportID));
					newEntity.set_ShowBalloonS(viewportID, baseEntity.get_ShowBalloonS(viewportID));
					newEntity.set_ShowBalloonE(viewportID, baseEntity.get_ShowBalloonE(viewportID));
					newEntity.set_BalloonRadius(viewportID, baseEntity.get_BalloonRadius(viewportID));
					newEntity.set_BalloonOffsetS(viewportID, baseEntity.get_BalloonOffsetS(viewportID));
					newEntity.set_BalloonOffsetE(viewportID, baseEntity.get_BalloonOffsetE(viewportID));
					newEntity.set_TextSize(viewportID, baseEntity.get_TextSize(viewportID));
					newEntity.set_TextMagnification(viewportID, baseEntity.get_TextMagnification(viewportID));
					newEntity.set_TextSpace(viewportID, baseEntity.get_TextSpace(viewportID));
					newEntity.set_TextType(viewportID, baseEntity.get_TextType(viewportID));
				}
			}
			// For the viewport in use, panel values then override what was copied, and the text
			// direction is kept from the base line.
			uint vid = baseViewport.ViewportID;
			newEntity.set_ShowFloating(vid, panelDisplay.IsShowFloating);
			newEntity.set_BalloonRadius(vid, panelShape.BalloonDiameter * 0.5);
			newEntity.set_BalloonOffset1(vid, panelShape.BalloonOffset1);
			newEntity.set_BalloonOffset2(vid, panelShape.BalloonOffset2);
			newEntity.set_TextSize(vid, format.TextSize);
			newEntity.set_TextMagnification(vid, format.Magnification);
			newEntity.set_TextSpace(vid, format.Space);
			// The text type comes from the addition type name as parsed by StringConvert.ToEnum.
			newEntity.set_TextType(vid, StringConvert.ToEnum<ArchiBaseLine.TextTypes>(panelShape.BalloonTypeName));
			newEntity.set_TextReverse(vid, baseEntity.get_TextReverse(vid));
			// Balloon ends 1 and 2 take the top/bottom or the left/right flags, by the new line's
			// orientation in this viewport.
			if (newEntity.IsTopBottom(baseViewport)) {
				newEntity.set_ShowBalloon1(vid, panelShape.ShowTopBalloon);
				newEntity.set_ShowBalloon2(vid, panelShape.ShowBottomBalloon);
			} else {
				newEntity.set_ShowBalloon1(vid, panelShape.ShowLeftBalloon);
				newEntity.set_ShowBalloon2(vid, panelShape.ShowRightBalloon);
			}
			//図の表示のみの場合は現在も以降も軸の表示OFF
			if (panelDisplay.IsOnlyDrawView) {
				// Display-only clears only the defaults, so other viewports show neither axis nor
				// shape while this viewport keeps its own values.
				newEntity.DefaultShowFloating = false;
				newEntity.DefaultShowShape = false;
			}
			GC.KeepAlive(this);
			return newEntity;
		}

		/// <summary>
		/// 基準線を所望の線で作成する
		/// </summary>
		/// <param name="baseLine"></param>
		/// <param name="baseViewport"></param>
		/// <returns></returns>
		ArchiBaseLine CreateArchiBaseLine(TagLine baseLine, Viewport baseViewport)
		{
			// Checks run in order and each failure sets lastErrorString and returns null; the
			// first is that the direction must be usable in this viewport.
			Point vector = baseLine.Vector;
			Point basePoint = new Point();
			if (!GetEntityVector(baseLine, baseViewport, ref vector, ref basePoint)) {
				lastErrorString = "Can make only Z-axis direction in section view.";
				return null;
			}
			// Keeping the source entity while floating display is off is refused in entity mode.
			if (isEntityMode && panelName.IsKeepEntity && !panelDisplay.IsShowFloating) {
				lastErrorString = "Can not make when \"rubber indication\" is not checked in state that \"leave chosen element\" is checked.";
				return null;
			}
			// Display-only cannot be used in a viewport bar.
			if (baseViewport.IsViewportBar && panelDisplay.IsOnlyDrawView) {
				lastErrorString = "Around view cannot draw a figure of a core as I accepted a check of \"display only a drawing figures view\".";
				return null;
			}
			ArchiBaseLine newEntity = (ArchiBaseLine)CreateEntity(typeof(ArchiBaseLine));
			newEntity.Vector = vector;
			newEntity.BasePoint = basePoint;
			newEntity.LayerID = GetLayerID();
			newEntity.PenColor = panelDisplay.LineColor;
			newEntity.PenWidth = panelDisplay.LineWidth;
			newEntity.PenPattern = panelDisplay.LinePattern;
			newEntity.TextColor = panelDisplay.TextColor;
			newEntity.BalloonColor = panelDisplay.BalloonColor;
			newEntity.BalloonWidth = panelDisplay.BalloonWidth;
			TextFormatSetting format = panelShape.BalloonTextFormat;
			newEntity.TextFamilyName = format.FamilyName;
			newEntity.TextBold = format.Bold;
			newEntity.TextItalic = format.Italic;
			// Balloon radius and offsets are stored as defaults: half the panel diameter, and the
			// same offset at both ends.
			newEntity.DefaultBalloonRadius = panelShape.BalloonDiameter * 0.5;
			newEntity.DefaultBalloonOffsetS = panelShape.BalloonOffset;
			newEntity.DefaultBalloonOffsetE = panelShape.BalloonOffset;
			newEntity.DefaultTextSize = format.TextSize;
			newEntity.DefaultTextMagnification = format.Magnification;
			newEntity.DefaultTextSpace = format.Space;
			// Lines that are top/bottom in this viewport take the next X name and the X text type;
			// the rest take the Y ones.
			if (newEntity.IsTopBottom(baseViewport)) {
				newEntity.BaseLineName = panelName.CreateNextBaseLineXName();
				newEntity.DefaultTextType = StringConvert.ToEnum<ArchiBaseLine.TextTypes>(panelShape.BalloonXTypeName);
			} else {
				newEntity.BaseLineName = panelName.CreateNextBaseLineYName();
				newEntity.DefaultTextType = StringConvert.ToEnum<ArchiBaseLine.TextTypes>(panelShape.BalloonYTypeName);
			}
			uint vid = baseViewport.ViewportID;
			// Entity mode sets the balloon ends for this viewport from the top/bottom or
			// left/right flags; point mode sets the default start and end balloons.
			if (isEntityMode) {
				if (newEntity.IsTopBottom(baseViewport)) {
					newEntity.set_DefaultShowBalloon1(vid, panelShape.ShowTopBalloon);
					newEntity.set_DefaultShowBalloon2(vid, panelShape.ShowBottomBalloon);
				} else {
					newEntity.set_DefaultShowBalloon1(vid, panelShape.ShowLeftBalloon);
					newEntity.set_DefaultShowBalloon2(vid, panelShape.ShowRightBalloon);
				}
			} else {
				newEntity.DefaultShowBalloonS = panelShape.ShowStartBalloon;
				newEntity.DefaultShowBalloonE = panelShape.ShowEndBalloon;
			}
			//このビューポート以外の値はビューポートのデフォルトになる
			//つまり、それ以外のビューポートに影響しない
			//図の性状を決める場合は「図の表示のみを行い機能を追加しない」チェックが効き、射影した部分のラバー表示しかありえない
			bool isRubberShow = isEntityMode && panelName.IsKeepEntity ? false : true;
			// The shape is hidden when the source is kept in entity mode; display-only turns off
			// the defaults and sets floating and shape for this viewport only.
			if (panelDisplay.IsOnlyDrawView) {
				newEntity.DefaultShowFloating = false;
				newEntity.DefaultShowShape = false;
				newEntity.set_ShowFloating(vid, panelDisplay.IsShowFloating);
				newEntity.set_ShowShape(vid, isRubberShow);
			} else {
				newEntity.DefaultShowFloating = panelDisplay.IsShowFloating;
				newEntity.DefaultShowShape = isRubberShow;
			}
			// A bounded start end stores a length from the base point to S, measured with
			// Point.Valvavan against the shape vector, both for this viewport and as the default.
			if (!baseLine.IsXlineS) {
				Point offsetDirection = newEntity.GetShapeVector(baseViewport);
				Point start = newEntity.BasePoint;
				double length = Point.Valvavan(start - baseLine.Line.S, offsetDirection);
				newEntity.set_LengthS(vid, length);
				newEntity.DefaultLengthS = length;
			}
			// A bounded end stores the length from the base point to E in the same way; ends
			// marked unbounded from Xline or InterimLine get no length.
			if (!baseLine.IsXlineE) {
				Point offsetDirection = newEntity.GetShapeVector(baseViewport);
				Point s = newEntity.BasePoint;
				double length = Point.Valvavan(baseLine.Line.E - s, offsetDirection);
				newEntity.set_LengthE(vid, length);
				newEntity.DefaultLengthE = length;
			}
			// When either end is bounded, IsDefaultLengthSection records whether this viewport is
			// a section view.
			if (!baseLine.IsXlineS || !baseLine.IsXlineE) {
				Point normal = baseViewport.Normal;
				newEntity.IsDefaultLengthSection = Calc.IsNearZero(normal.Z);
			}
			GC.KeepAlive(this);
			return newEntity;
		}

		/// <summary>
		/// 基準線を所望の線で作成する
		/// </summary>
		/// <param name="selectedPoint1"></param>
		/// <param name="selectedPoint2"></param>
		/// <returns></returns>
		ArchiBaseLine CreateArchiBaseLine(SelectedPoint selectedPoint1, SelectedPoint selectedPoint2)
		{
			// The two picked points become a bounded TagLine in the second point's viewport, and
			// the TagLine overload builds the grid line from it.
			TagLine baseLine = new TagLine();
			baseLine.Line.S = selectedPoint1.Point;
			baseLine.Line.E = selectedPoint2.Point;
			Point vector = baseLine.Line.Vector;
			baseLine.Vector = vector;
			//
			baseLine.Viewport = selectedPoint2.Viewport;
			//
			if (panelShape.IsBaseBalloonCenter) {
				//円の半径は中心位置から指定するためLineが開始点の場合には開始点からオフセット＋円の半径を上乗せ
				//終了点の場合は終了点から円の半径分下げれば良い
				double bRad = panelShape.BalloonDiameter * 0.5;
				// Balloon radius and offset are divided by the viewport's TransformScale before
				// being applied to model coordinates.
				double offset = panelShape.BalloonOffset;
				if (baseLine.Viewport != null) {
					bRad /= baseLine.Viewport.TransformScale;
					offset /= baseLine.Viewport.TransformScale;
				}
				//基点の移動方向とS－Eベクトルで一致する
				double amount = offset + bRad;
				//
				double length = 0;
				// length is the space the shown balloons take: one amount per shown end, 0 when
				// neither is shown.
				if (panelShape.ShowStartBalloon) {
					length = amount + 0;
				}
				if (panelShape.ShowEndBalloon) {
					length += amount;
				}
				//
				Point vect = new Point();
				Point norm = new Point();
				// Coincident points, or a direction the viewport does not accept, end here with
				// the section-view message.
				if (!baseLine.Line.S.IsNear(baseLine.Line.E) && GetEntityVector(baseLine, baseLine.Viewport, ref vect, ref norm)) {
					//長さが足りない場合は伸ばす
					if (baseLine.Line.S.Distance(baseLine.Line.E) < length) {
						// A segment shorter than the balloon space is stretched from S along
						// Vector; for example, with a unit Vector, diameter 10, offset 5 and scale
						// 1, amount is 10, and a 15-long segment with both balloons grows to 20.
						Point se = baseLine.Vector * length;
						Point tPoEnd = baseLine.Line.S + se;
						baseLine.Line.E = tPoEnd;
					}
					//指定したバルーンを中心にするため端点を移動させる
					if (panelShape.ShowStartBalloon) {
						// Each shown end moves inward by one amount: a 0 to 100 line along X with
						// unit Vector becomes 10 to 90.
						Point sI = baseLine.Vector * amount;
						baseLine.Line.S += sI;
					}
					//
					if (panelShape.ShowEndBalloon) {
						Point eI = baseLine.Vector * amount;
						baseLine.Line.E -= eI;
					}
				} else {
					lastErrorString = "Can make only Z-axis direction in section view.";
					return null;
				}
			}
			GC.KeepAlive(this);
			// The stretched or moved line is built by the TagLine overload, which applies the
			// remaining checks.
			return CreateArchiBaseLine(baseLine, baseLine.Viewport);
		}

		/// <summary>
		/// 基準弧を所望の弧で作成する
		/// </summary>
		/// <param name="baseArc"></param>
		/// <param name="baseViewport"></param>
		/// <returns></returns>
		ArchiBaseLineArc CreateArchiBaseLineArc(TagArc baseArc, Viewport baseViewport)
		{
			// Arcs cannot be made in a section view, or from an arc whose normal fails IsNearXY.
			Point normal = baseViewport.Normal;
			if (Calc.IsNearZero(normal.Z)) {
				lastErrorString = "Cannot make in section view.";
				return null;
			}
			if (!baseArc.Arc.Normal.IsNearXY()) {
				lastErrorString = "Cannot make the core (arc) as it is not parallel to an XY side.";
				return null;
			}
			if (isEntityMode && panelName.IsKeepEntity && !panelDisplay.IsShowFloating) {
				lastErrorString = "Can not make when \"rubber indication\" is not checked in state that \"leave chosen element\" is checked.";
				return null;
			}
			if (baseViewport.IsViewportBar && panelDisplay.IsOnlyDrawView) {
				lastErrorString = "Around view cannot draw a figure of a core as I accepted a check of \"display only a drawing figures view\".";
				return null;
			}
			// The arc keeps the source's centre, vector and radius; the name comes from the arc
			// name sequence.
			ArchiBaseLineArc newEntity = (ArchiBaseLineArc)CreateEntity(typeof(ArchiBaseLineArc));
			Point vector = baseArc.Arc.Vector;
			Point center = baseArc.Arc.Center;
			newEntity.Vector = vector;
			newEntity.BasePoint = center;
			newEntity.Radius = baseArc.Arc.Radius;
			newEntity.LayerID = GetLayerID();
			newEntity.PenColor = panelDisplay.LineColor;
			newEntity.PenWidth = panelDisplay.LineWidth;
			newEntity.PenPattern = panelDisplay.LinePattern;
			newEntity.TextColor = panelDisplay.TextColor;
			newEntity.BalloonColor = panelDisplay.BalloonColor;
			newEntity.BalloonWidth = panelDisplay.BalloonWidth;
			newEntity.BaseLineName = panelName.CreateNextBaseLineAName();
			TextFormatSetting format = panelShape.BalloonTextFormat;
			newEntity.TextFamilyName = format.FamilyName;
			newEntity.TextBold = format.Bold;
			newEntity.TextItalic = format.Italic;
			//
			double sweepAngle = baseArc.Arc.SweepAngle;
			// A negative sweep is turned into a positive one that starts at the other end, so the
			// arc covers the same path: start 30 and sweep -60 become start Angle.Revise360(-30)
			// and sweep 60.
			bool isReverse =  sweepAngle < 0 ? true : false;
			if (isReverse) {
				//始点位置がずれないように逆にする→逆回転は正の弧になる
				newEntity.DefaultStartAngle = Angle.Revise360(baseArc.Arc.StartAngle + sweepAngle);
				newEntity.DefaultSweepAngle = - baseArc.Arc.SweepAngle;
			} else {
				newEntity.DefaultStartAngle = baseArc.Arc.StartAngle;
				newEntity.DefaultSweepAngle = baseArc.Arc.SweepAngle;
			}
			newEntity.DefaultBalloonRadius = panelShape.BalloonDiameter * 0.5;
			newEntity.DefaultBalloonOffsetS = panelShape.BalloonOffset;
			newEntity.DefaultBalloonOffsetE = panelShape.BalloonOffset;
			newEntity.DefaultTextSize = format.TextSize;
			newEntity.DefaultTextMagnification = format.Magnification;
			newEntity.DefaultTextSpace = format.Space;
			newEntity.DefaultTextType = StringConvert.ToEnum<ArchiBaseLineArc.TextTypes>(panelShape.BalloonATypeName);
			uint vid = baseViewport.ViewportID;
			if (isEntityMode) {
				if (newEntity.IsTopBottom(baseViewport)) {
					newEntity.set_DefaultShowBalloon1(vid, panelShape.ShowTopBalloon);
					newEntity.set_DefaultShowBalloon2(vid, panelShape.ShowBottomBalloon);
				} else {
					newEntity.set_DefaultShowBalloon1(vid, panelShape.ShowLeftBalloon);
					newEntity.set_DefaultShowBalloon2(vid, panelShape.ShowRightBalloon);
				}
			} else {
				//逆フラグ
				if (isReverse) {
					// Because the ends swap, the start and end balloon flags swap too.
					newEntity.DefaultShowBalloonE = panelShape.ShowStartBalloon;
					newEntity.DefaultShowBalloonS = panelShape.ShowEndBalloon;
				} else {
					newEntity.DefaultShowBalloonS = panelShape.ShowStartBalloon;
					newEntity.DefaultShowBalloonE = panelShape.ShowEndBalloon;
				}
			}
			//このビューポート以外の値はビューポートのデフォルトになる
			//つまり、それ以外のビューポートに影響しない
			//図の性状を決める場合は「図の表示のみを行い機能を追加しない」チェックが効き、射影した部分のラバー表示しかありえない
			bool isRubberShow = isEntityMode && panelName.IsKeepEntity ? false : true;
			// Same visibility rules as for straight grid lines.
			if (panelDisplay.IsOnlyDrawView) {
				newEntity.DefaultShowFloating = false;
				newEntity.DefaultShowShape = false;
				newEntity.set_ShowFloating(vid, panelDisplay.IsShowFloating);
				newEntity.set_ShowShape(vid, isRubberShow);
			} else {
				newEntity.DefaultShowFloating = panelDisplay.IsShowFloating;
				newEntity.DefaultShowShape = isRubberShow;
			}
			GC.KeepAlive(this);
			return newEntity;
		}

		/// <summary>
		/// 基準弧を所望の弧で作成する
		/// </summary>
		/// <param name="selectedPoint1"></param>
		/// <param name="selectedPoint2"></param>
		/// <param name="angle"></param>
		/// <returns></returns>
		ArchiBaseLineArc CreateArchiBaseLineArc(SelectedPoint selectedPoint1, SelectedPoint selectedPoint2, double angle)
		{
			TagArc baseArc = new TagArc();
			// The first point is the centre, the radius is the distance to the second point, and
			// the start angle is the XY angle of the vector toward the second point.
			Point vBC = selectedPoint2.Point - selectedPoint1.Point;
			double sAngle = vBC.AngleXY();
			//
			baseArc.Arc.Center = selectedPoint1.Point;
			// The arc is always in the XY plane with the X axis as reference, whatever the picked
			// points' normals.
			baseArc.Arc.Vector = Point.XVector;
			baseArc.Arc.Normal = Point.ZVector;
			baseArc.Arc.Radius = selectedPoint1.Point.Distance(selectedPoint2.Point);
			baseArc.Arc.StartAngle = sAngle;
			baseArc.Arc.SweepAngle = angle;
			//
			baseArc.Viewport = selectedPoint2.Viewport;
			//
			if (panelShape.IsBaseBalloonCenter) {
				//円の半径は中心位置から指定するため半径分ずれをとる
				double bRad = panelShape.BalloonDiameter * 0.5;
				// The balloon space is turned into an angle: offset plus radius, divided by the
				// viewport scale times the arc length of one degree (2πr/360).
				double offset = panelShape.BalloonOffset;
				//1度あたりの弧長
				double angBRad = (baseArc.Arc.Radius * 2 * System.Math.PI) / 360;
				//基点の移動角度
				double amount = (offset + bRad) / (baseArc.Viewport.TransformScale * angBRad);
				//
				if (baseArc.Arc.SweepAngle < 0) {
					// A negative sweep negates the shift so that it still moves toward the inside
					// of the arc.
					amount = -amount;
				}
				//
				double length = 0;
				if (panelShape.ShowStartBalloon) {
					length = amount + 0;
				}
				if (panelShape.ShowEndBalloon) {
					length += amount;
				}
				//角度が足りない場合は伸ばす
				double uAng = System.Math.Abs(baseArc.Arc.SweepAngle);
				// For example, radius 100 gives about 1.745 per degree; with offset plus balloon
				// radius 10 and scale 1 the shift is about 5.73°, and with both balloons about
				// 11.46° is needed.
				double lAng = System.Math.Abs(length);
				// A sweep smaller in size than the balloon space is replaced by that space.
				if (uAng < lAng) {
					baseArc.Arc.SweepAngle = length;
				}
				//指定したバルーンを中心にするため角度を移動させる
				if (panelShape.ShowStartBalloon) {
					// A shown start balloon moves the start forward and shortens the sweep; a
					// shown end balloon shortens it again, so a 90° sweep with both becomes about
					// 78.54°.
					baseArc.Arc.StartAngle += amount;
					baseArc.Arc.SweepAngle -= amount;
				}
				if (panelShape.ShowEndBalloon) {
					baseArc.Arc.SweepAngle -= amount;
				}
			}
			GC.KeepAlive(this);
			// The built TagArc goes through the TagArc overload with its section, plane and
			// display checks.
			return CreateArchiBaseLineArc(baseArc, baseArc.Viewport);
		}

		/// <summary>
		/// 追加モードを開始させる
		/// </summary>
		void StartAdditionBaseLine()
		{
			// Acts only when exactly one grid line is selected; otherwise the mode is left
			// unchanged.
			if (selectEntityAddition.Count == 1) {
				ArchiBaseLine baseEntity = (ArchiBaseLine)selectEntityAddition[0].Entity;
				//ビューポートの向き（選択点と基準点から向きを探す）
				Point itemVector = baseEntity.GetShapeVector(selectEntityAddition[0].Viewport);
				// The picked point is projected onto the base line, and that foot becomes the
				// direction selector's base point.
				Point p2D = baseEntity.BasePoint + itemVector;
				Point p1D = baseEntity.BasePoint;
				Point s = selectEntityAddition[0].SelectPoint;
				Point project = Math.Line.Project(p1D, p2D, s);
				// The first offset direction is the base line's YVector; the hover side decides
				// whether it is used as it is or reversed.
				baseVector = baseEntity.YVector;
				selectVector.SetBasePoint(DrawingMode.Model, project, baseVector);
				//
				SetPanelByBaseEntity(baseEntity, selectEntityAddition[0].Viewport);
				// The panels are filled from the base line before direction selection starts, so
				// additions copy its look.
				SelectItem = selectVector;
			}
		}

		/// <summary>
		/// 基準軸から書式パネルに指定していく
		/// </summary>
		/// <param name="baseEntity"></param>
		/// <param name="baseViewport"></param>
		void SetPanelByBaseEntity(ArchiBaseLine baseEntity, Viewport baseViewport)
		{
			// Balloon flags are copied only for the base line's orientation in this viewport; the
			// other pair is cleared.
			uint viewportID = baseViewport.ViewportID;
			if (baseEntity.IsTopBottom(baseViewport)) {
				panelShape.ShowTopBalloon = baseEntity.get_ShowBalloon1(viewportID);
				panelShape.ShowBottomBalloon = baseEntity.get_ShowBalloon2(viewportID);
				panelShape.ShowLeftBalloon = false;
				panelShape.ShowRightBalloon = false;
				//
			} else {
				panelShape.ShowTopBalloon = false;
				panelShape.ShowBottomBalloon = false;
				panelShape.ShowLeftBalloon = baseEntity.get_ShowBalloon1(viewportID);
				panelShape.ShowRightBalloon = baseEntity.get_ShowBalloon2(viewportID);
			}
			// Text format, balloon diameter (twice the stored radius), both offsets and text type
			// come from the base line's values for this viewport.
			TextFormatSetting format = panelShape.BalloonTextFormat;
			format.FamilyName = baseEntity.TextFamilyName;
			format.Bold = baseEntity.TextBold;
			format.Italic = baseEntity.TextItalic;
			format.TextSize = baseEntity.get_TextSize(viewportID);
			format.Space = baseEntity.get_TextSpace(viewportID);
			format.Magnification = baseEntity.get_TextMagnification(viewportID);
			panelShape.BalloonTextFormat = format;
			//
			double diameter = baseEntity.get_BalloonRadius(viewportID) * 2;
			panelShape.BalloonDiameter = diameter;
			panelShape.BalloonOffset1 = baseEntity.get_BalloonOffset1(viewportID);
			panelShape.BalloonOffset2 = baseEntity.get_BalloonOffset2(viewportID);
			ArchiBaseLine.TextTypes value = baseEntity.get_TextType(viewportID);
			panelShape.BalloonTypeName = value.ToString();
			//
			if (!panelName.IsUserChangedName) {
				// The name sequence continues from the base line's name unless the user has
				// changed the name.
				panelName.BaseLineName = baseEntity.BaseLineName;
				panelName.CreateNextBaseLineName();
				panelName.FlushUpdateBaseLineNames();
			}
			// Floating display follows the base line in this viewport.
			panelDisplay.IsShowFloating = baseEntity.get_ShowFloating(viewportID);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータが変更された
		/// </summary>
		void OnRadioChanged(object sender, EventArgs e)
		{
			//たてよこと弧の切り替わり
			CancelUpdateEntities();
			// Switching between straight, arc and addition drops the pending preview and names and
			// restarts selection.
			panelName.CancelUpdateBaseLineNames();
			//
			if (isEntityMode) {
				// Entity mode keeps its selector and clears its selection.
				selectEntity.Clear();
			} else {
				// Other modes clear all point, base and direction state and pick the starting
				// selector for the new mode.
				selectEntityAddition.Clear();
				selectPoint.Clear();
				selectPoint.SetBasePoint();
				selectVector.SetBasePoint(DrawingMode.Model);
				//基準線
				if (panelName.IsAddition) {
					SelectItem = selectEntityAddition;
				} else {
					SelectItem = selectPoint;
				}
			}
			//
			panelShape.SetEnableControl(panelName.IsAddition, panelName.IsArcType);
			// The shape controls are re-enabled for the new flags, and any range preview is
			// abandoned.
			isRangeSelecting = false;
			SetOperationMessage();
		}

		/// <summary>
		/// パラメータが変更された
		/// </summary>
		void OnParamChanged(object sender, EventArgs e)
		{
			// Any panel change drops the pending preview and rebuilds it for the current step from
			// the stored hover values.
			CancelUpdateEntities();
			panelName.CancelUpdateBaseLineNames();
			//
			if (SelectItem == selectEntity && selectEntity.Count >= 1) {
				// In entity mode a pending selection is rebuilt as a preview only, without
				// collecting deletions or flushing.
				CreateArchiBaseLines(selectEntity, null);
			} else if (SelectItem == selectPoint && !panelName.IsArcType && selectPoint.Count == 1) {
				// The line preview is redrawn to the last hover point.
				CreateArchiBaseLine(selectPoint[0], tempSelectedPoint);
			} else if (SelectItem == selectAngleOnPlane) {
				// The arc preview is redrawn with the last hover angle.
				double angle = tempSelectedAngleOnPlane.Angle;
				//弧表示に差し替え
				CreateArchiBaseLineArc(selectPoint[0], selectPoint[1], angle);
			} else if (SelectItem == selectVector) {
				// The addition preview is redrawn on the side of the last hover direction.
				ArchiBaseLine baseEntity = (ArchiBaseLine)selectEntityAddition[0].Entity;
				Point vector = baseVector;
				if (Point.Valvavan(tempSelectedVector.Vector, baseVector) < 0) {
					vector.Reverse();
				}
				Viewport baseViewport = selectEntityAddition[0].Viewport;
				CreateArchiBaseLine(baseEntity, baseViewport, vector);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// スポイトのクリックイベント
		/// </summary>
		void OnTextFormatSpuitButtonClick(object sender, EventArgs e)
		{
			string key = "ArchiBaseLineCreate.TextSetting";
			// A second click on the same dropper cancels it; any other state starts it.
			if (IsSpuiting() && key == GetSpuitKey()) {
				CancelSpuit();
				panelShape.TextFormatSpuitButtonChecked = false;
			} else {
				StartSpuit(key, "Choose circle to refer to diameter of symbol, text reffer to format or glid line", "Dropper");
				//スポイト中はボタンの表示を押されている状態にする
				panelShape.TextFormatSpuitButtonChecked = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 設計スポイトのクリック
		/// </summary>
		void OnDesignSpuitClicked(object sender, EventArgs e)
		{
			// The design dropper also saves the ribbon tab so that OnSpuitedEntity can return to
			// it.
			string key = "ArchiBaseLineCreate.Design";
			if (IsSpuiting() && key == GetSpuitKey()) {
				CancelSpuit();
				panelDisplay.SpuitButtonChecked = false;
				// -1 marks that there is no tab to restore.
				startedRibbonSelectedIndex = -1;
			} else {
				StartSpuit(key, "Choose an element to refer to", "Dropper");
				//スポイト中はボタンの表示を押されている状態にする
				panelDisplay.SpuitButtonChecked = true;
				//リボンの所属先を特定する
				startedRibbonSelectedIndex = Application.MainForm.RibbonSelectedIndex;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 前回の作成名を元に戻す
		/// </summary>
		class OnBackNameArg
		{
			/// <summary>
			/// Holds all four panel names, because any of the X, Y, arc or addition sequences may
			/// have advanced.
			/// </summary>
			public string baseLineXName;
			public string baseLineYName;
			public string baseLineAName;
			public string baseLineName;
			
			public OnBackNameArg(string baseLineXName, string baseLineYName, string baseLineAName, string baseLineName)
			{
				this.baseLineXName = baseLineXName;
				this.baseLineYName = baseLineYName;
				this.baseLineAName = baseLineAName;
				this.baseLineName = baseLineName;
			}
		}
		
		/// <summary>
		/// UndoRubber records restore a base line in OnBack; UndoSkip records only reset the base
		/// selection and direction.
		/// </summary>
		enum BackMode : int{
			UndoRubber, UndoSkip
		}
		
		/// <summary>
		/// アンドゥのために必要なオブジェクト
		/// </summary>
		class OnBackArg
		{
			/// <summary>
			/// Base line, its name, base point, direction, layout and viewport, as they were before
			/// one added line.
			/// </summary>
			public ArchiBaseLine baseEntity;
			public string baseLineName;
			public BackMode backMode;
			public Point basePoint;
			public Point baseVector;
			public Viewport baseViewport;
			public Layout baseLayout;

			public OnBackArg(ArchiBaseLine baseEntity, string baseLineName, Point basePoint, Point baseVector, Layout baseLayout, Viewport baseViewport)
			{
				// The full constructor always makes an UndoRubber record.
				this.backMode = BackMode.UndoRubber;
				this.baseEntity = baseEntity;
				this.baseLineName = baseLineName;
				this.basePoint = basePoint;
				this.baseVector = baseVector;
				this.baseLayout = baseLayout;
				this.baseViewport = baseViewport;
			}

			public OnBackArg()
			{
				// The empty constructor makes an UndoSkip record with no base.
				this.backMode = BackMode.UndoSkip;
			}
		}

		/// <summary>
		/// 直線の方向を指す構造体
		/// </summary>
		class TagLine
		{
			/// <summary>
			/// Entity is the source to delete; a cross-line second stroke has none.
			/// </summary>
			public DbEntity Entity;
			public Viewport Viewport;
			public Math.Line Line;
			public Point Vector;
			/// <summary>
			/// IsXlineS and IsXlineE mark ends without a real end point, for which no length is
			/// stored.
			/// </summary>
			public bool IsXlineS;
			public bool IsXlineE;
		}

		/// <summary>
		/// 弧方向を指す構造体
		/// </summary>
		class TagArc
		{
			/// <summary>
			/// Source arc entity, its viewport and a copy of its geometry, reordered by
			/// SortArcEntities.
			/// </summary>
			public DbEntity Entity;
			public Viewport Viewport;
			public Math.Arc Arc;
		}
	}
}
