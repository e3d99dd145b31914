/*
 * Drives the keyboard, mouse and context-pane handling of a command that places spot parts.
 * OnMovePoint rebuilds a preview entity and rubber shapes on every cursor move, OnEnter moves to
 * the next selection step or ends the command, OnBack steps back or undoes a placement, and
 * OnLeavePoint clears the preview when the cursor leaves. The handlers share state: SelectItem
 * names the current selection step, spotType the placement mode, cmdSelectPoint holds the clicked
 * points, and fEntity, machineNumberEntity, rubberItem and setRangePolygon hold the preview.
 * OnEnterStatus checks the same point counts that OnEnter acts on, so Enter is only offered when
 * it can do something.
 */
using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;

namespace ValleLia.Commands.Parts
{
	public partial class SpotPartsCreate : Command
	{
		/// <summary>
		/// Enter acts on the current selection step. In point selection it closes a clicked polygon
		/// or commits the point. In line selection it switches to base-point picking. For a
		/// parts-code point it commits and ends the command.
		/// </summary>
		public override void OnEnter()
		{
			if (SelectItem == cmdSelectPoint)
			{
				// spotType is overwritten just below and is only put back when a base point
				// exists, so the value before the switch is kept here.
				var tempSpotType = spotType;

				// A polygon range needs at least three clicked points. For example, with three
				// clicks, idx is 2 and the rubber polygon is redrawn with three vertices ending at
				// the last click.
				if (spotType == SpotPartsAlignmentPanel.SpotTypes.RangeSelectPoint &&
				    3 <= cmdSelectPoint.Count)
				{
					var idx = cmdSelectPoint.Count - 1;
					AddRubberPolygonForSelectPoint(cmdSelectPoint[idx], cmdSelectPoint.Count);
					Invalidate();
					// Once setRangePolygon is set, OnMoveSelectPointInRangePolygonSelectPoint
					// stops adding the cursor as an extra vertex and starts previewing the
					// placement inside the polygon.
					setRangePolygon = true;

					UpdateSelectItem();
				}
				else
				{
					// The commit below runs under a single-point mode: LineSelectPoint when lines
					// were being picked, Manual otherwise.
					if (spotType == SpotPartsAlignmentPanel.SpotTypes.LineSelectEntity)
					{
						spotType = SpotPartsAlignmentPanel.SpotTypes.LineSelectPoint;
					}
					else
					{
						spotType = SpotPartsAlignmentPanel.SpotTypes.Manual;
					}

					// With a base point, the point is committed in that single-point mode, then
					// the range mode is restored and a new base point is taken for the next
					// placement. Without one, the command simply ends.
					if (cmdSelectPoint.IsSetBasePoint)
					{
						OnSelectChangedPoint();
						spotType = tempSpotType;
						cmdSelectPoint.SetBasePoint();
					}
					else
					{
						CommandEnd();
					}
				}
			}
			else if (SelectItem == cmdSelectLine)
			{
				// With no lines picked, Enter falls back to placing at a single manual point and
				// ends the command. Otherwise the picked lines become the range and the user picks
				// a base point next.
				if (multiPoints.Count == 0)
				{
					spotType = SpotPartsAlignmentPanel.SpotTypes.Manual;
					SelectItem = cmdSelectPoint;
					OnSelectChangedPoint();
					CommandEnd();
				}
				else if (0 < multiPoints.Count)
				{
					SelectItem = cmdSelectBasePoint;
					setRangePolygon = true;
					UpdateSelectItem();
				}
			}
			else if (SelectItem == cmdSelectPartsCodePoint)
			{
				// A parts-code point is committed and ends the command straight away.
				OnSelectChangedPoint();
				CommandEnd();
			}
		}

		/// <summary>
		/// Mirrors the thresholds in OnEnter. The rectangle range allows Enter only before the
		/// first corner. The polygon range allows it with no points or with at least three. Other
		/// modes allow it with zero or one point.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;

			if (SelectItem == cmdSelectPoint)
			{
				switch (spotType)
				{
					case SpotPartsAlignmentPanel.SpotTypes.RangeRectangle:

						if (cmdSelectPoint.Count == 0)
						{
							status.Enabled = true;
						}
						break;

					case SpotPartsAlignmentPanel.SpotTypes.RangeSelectPoint:

						if (cmdSelectPoint.Count == 0 || 
							cmdSelectPoint.Count >= 3)
						{
							status.Enabled = true;
						}
						break;

					default:

						if (cmdSelectPoint.Count <= 1)
						{
							status.Enabled = true;
						}
						break;
				}
			}
			else if (SelectItem == cmdSelectLine)
			{
				// Line selection allows Enter with no lines picked, or once the rubber polygon
				// built from the lines has at least three vertices.
				if (multiPoints.Count == 0 ||
				    3 <= rubberPolygon.Points.Count)
				{
					status.Enabled = true;
				}
			}
			else if (SelectItem == cmdSelectPartsCodePoint)
			{
				status.Enabled = true;
			}

			// Keeps this command object reachable until the status has been written.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Back undoes one step. The branch order matters: the multiPoints check comes before the
		/// plain base-point branch. So once lines are picked, backing out of base-point selection
		/// returns to line selection rather than point selection.
		/// </summary>
		public override void OnBack()
		{
			// With no active step, the tracker and the clicked points are cleared, and point
			// selection starts again.
			if (SelectItem == null)
			{
				ClearTracker();
				cmdSelectPoint.Clear();
				SelectItem = cmdSelectPoint;
			}
			else if (SelectItem == cmdSelectRangePoint)
			{
				// Clears the range rectangle and its first corner, then shows the calculation
				// dialog again.
				rubberItem.Clear();
				cmdSelectRangePoint.Clear();

				UpdateSelectItem();

				// # ダイアログを表示します。
				ShowCalcDialog();
			}
			else if (0 < multiPoints.Count)
			{
				if (SelectItem == cmdSelectLine)
				{
					// Drops the most recently picked line and rebuilds the rubber polygon from the
					// lines that remain.
					multiPoints.RemoveLastSelectedLine();
					AddRubberPolygonForSelectEntity();
					Invalidate();

					return;
				}
				else if (SelectItem == cmdSelectBasePoint)
				{
					// Discards the preview entities and goes back to line selection. The rubber
					// shapes are reset to just the line polygon.
					rubberItem.Clear();
					CancelUpdateEntities();
					SelectItem = cmdSelectLine;
					setRangePolygon = false;
					rubberItem.Add(rubberPolygon);
					Invalidate();

					SetOperationMessage();
					return;
				}
			}
			else if (SelectItem == cmdSelectBasePoint)
			{
				// Same reset as above, but with no lines picked the command returns to point
				// selection.
				rubberItem.Clear();
				CancelUpdateEntities();
				SelectItem = cmdSelectPoint;
				setRangePolygon = false;
				rubberItem.Add(rubberPolygon);
				Invalidate();

				SetOperationMessage();
				return;
			}
			else if (SelectItem == cmdSelectPartsCodePoint)
			{
				// Discards the parts-code point and clears setPartsCode before the step is chosen
				// again.
				cmdSelectPartsCodePoint.Clear();
				setPartsCode = false;

				UpdateSelectItem();
			}
			else
			{
				// If FlushCount still equals lastFlushCount, nothing has been placed since the
				// command started, so Back reopens the dialog. Otherwise the last placement is
				// undone and the previews are dropped. If FlushCount is zero, the command ends
				// instead.
				if (lastFlushCount == FlushCount)
				{
					// コマンドが初期状態の時
					// ダイアログを表示する
					ShowDialog(this, null);
					return;
				}
				else
				{
					// 現在のラインから手前にコマンドを戻す
					if (0 < FlushCount)
					{
						Undo();
						fEntity = null;
						machineNumberEntity = null;
						rubberItem.Clear();

						if (cmdSelectPoint != null)
						{
							// A fresh base point is taken so the next placement starts from the
							// current position.
							cmdSelectPoint.SetBasePoint();
						}
						return;
					}
					else
					{
						CommandEnd();
					}
				}
			}
		}

		/// <summary>
		/// Back is always available, because OnBack has a branch for every step.
		/// </summary>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds the context pane in two stages. First, flags record which items apply to the
		/// current mode and step. Then the items are added in a fixed order.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			bool removeFlushCount = false;
			bool addButtonPartsDialog = false;
			bool addButtonPanel = false;
			bool addButtonBasePoint = false;
			bool addSubscript = false;
			bool addSingleDouble = false;
			bool addPartsCode = false;
			bool addSimulationDiffuser = false;
			bool addReverse = false;

			// The context control fields are reset first, so any control not rebuilt this time
			// stays null for the change handlers.
			contextControlRotate = null;
			contextControlHeight = null;
			contextControlReplacementText = null;
			contextSingleDouble = null;
			contextPartsCode = null;
			contextSimulationDiffuser = null;

			//
			// 表示対象の項目で、表示状態になっているものを洗い出す
			//
			switch (spotType)
			{
				//
				// 記号種類
				//
				case SpotPartsAlignmentPanel.SpotTypes.RangeSelectEntity:
				case SpotPartsAlignmentPanel.SpotTypes.RangeSelectPoint:
				case SpotPartsAlignmentPanel.SpotTypes.RangeRectangle:

					// The range modes always offer the part-change button and the height panel.
					// Rotation, base-point and reverse items are added only at the base-point
					// step, or while picking rectangle corners, when a preview entity exists and
					// connect mode is off.
					removeFlushCount = true;
					addSimulationDiffuser = designSymbolAddMarkPanel != null;
					addButtonPanel = true;

					if ((spotType == SpotPartsAlignmentPanel.SpotTypes.RangeRectangle &&
					     SelectItem == cmdSelectPoint) ||
					    SelectItem == cmdSelectBasePoint)
					{
						if (fEntity != null && createArg.IsConnectMode == false)
						{
							addButtonBasePoint = true;
							addReverse = true;
							addButtonPartsDialog = true;
						}
					}
					break;
				
				default:

					// The other modes need both a selected point and a preview entity before any
					// item is offered.
					if (SelectItem != null && SelectItem == cmdSelectPoint)
					{
						if (cmdSelectedPoint != null && fEntity != null)
						{
							removeFlushCount = true;
							addSimulationDiffuser = designSymbolAddMarkPanel != null;
							addButtonPanel = true;

							if (createArg.IsConnectMode == false)
							{
								addButtonBasePoint = true;
								addReverse = true;
								addButtonPartsDialog = true;
							}
						}
					}
					break;
			}

			// Subscript, single/double and parts-code items depend only on the preview entity and
			// the createArg checks, not on the mode.
			if (fEntity != null)
			{
				if (IsSubScriptEnabled() == true)
				{
					addSubscript = alignmentPanel != null;
				}
				if (IsSingleDoubleEnabled(createArg))
				{
					addSingleDouble = true;
				}
				if (IsPartsCodeEnabled(createArg))
				{
					addPartsCode = true;
				}
			}

			//
			// ぺインに項目を入れる
			//
			if (removeFlushCount ||
			    addButtonPartsDialog ||
			    addButtonPanel ||
			    addButtonBasePoint ||
			    addSubscript ||
			    addPartsCode ||
				addSimulationDiffuser)
			{
				// A pane is created only when one of the flags in the condition above is set, so
				// addSingleDouble alone does not produce a pane.
				var panel = new ContextPanel();

				if (removeFlushCount)
				{
					const string modifyLinear = "部材の変更";
					panel.AddButton(modifyLinear, ShowDialog);
				}

				if (addSubscript)
				{
					contextControlReplacementText = new SpotPartsReplacementTextControl(alignmentPanel);
					contextControlReplacementText.DialogChanged += OnSpotPartsAlignmentSubscriptSettingDialogChanged;
					panel.AddControl(contextControlReplacementText);
				}

				if (addSimulationDiffuser)
				{
					panel.AddCheckBox("略号を記入する",
										createArg.AddRouteInfomationText,
										AddMarkChecked);
				}

				if (addButtonPanel)
				{
					// PanelTypeHeight 1 to 4 selects one of four height controls. The control is
					// then loaded with every value from heightPanel.
					if (0 < createArg.SpotInfo.PanelTypeHeight)
					{
						switch (createArg.SpotInfo.PanelTypeHeight)
						{
							case 1:

								contextControlHeight = new SpotPartsHeightControl1(FloorHeightSetting,
								                                                   Settings);
								break;

							case 2:

								contextControlHeight = new SpotPartsHeightControl2(FloorHeightSetting,
								                                                   Settings);
								break;

							case 3:

								contextControlHeight = new SpotPartsHeightControl3(FloorHeightSetting,
								                                                   Settings);
								break;

							case 4:

								contextControlHeight = new SpotPartsHeightControl4(FloorHeightSetting,
								                                                   Settings);
								break;

							default:

								break;
						}

						contextControlHeight.SetFloorHeightSetting();
						contextControlHeight.FloorHeight = heightPanel.FloorHeight;
						contextControlHeight.FloorName = heightPanel.FloorName;
						contextControlHeight.IsAutoHeight = heightPanel.IsAutoHeight;
						contextControlHeight.AlignmentHeight = heightPanel.AlignmentHeight;
						contextControlHeight.IsRoomHeight = heightPanel.IsRoomHeight;
						contextControlHeight.IsCeiling = heightPanel.IsCeiling;
						contextControlHeight.RoomOffsetHeight = heightPanel.RoomOffsetHeight;
						contextControlHeight.IsUpstreamSide = heightPanel.IsUpstreamSide;
						contextControlHeight.SetHeightHistory(heightPanel.GetHeightHistory());
						contextControlHeight.RoomHeightVisible = heightPanel.RoomHeightVisible;

						// Type 2 without room height shows a third of the control, and type 4
						// shows the remaining two thirds. For example, with a height of 300, type
						// 2 becomes 100. For type 4, h1 is 100 and h2 is 200.
						if (createArg.SpotInfo.PanelTypeHeight == 2 && 
							contextControlHeight.RoomHeightVisible == false)
						{
							var height = contextControlHeight.Height / 3;
							contextControlHeight.Height = height;
						}
						else if (createArg.SpotInfo.PanelTypeHeight == 4)
						{
							var h1 = contextControlHeight.Height / 3;
							var h2 = contextControlHeight.Height - h1;
							contextControlHeight.Height = h2;
						}

						contextControlHeight.PanelChanged += ContextHeightChanged;
						panel.AddControl(contextControlHeight);
					}
				}

				if (addSingleDouble)
				{
					contextSingleDouble = new SpotPartsSingleDoubleControl();
					contextSingleDouble.IsDouble = singleDoublePanel.IsDouble;
					contextSingleDouble.IsTopPlaneViewportOnly = singleDoublePanel.IsTopPlaneViewportOnly;
					contextSingleDouble.PanelChanged += ContextSingleDoubleChanged;
					panel.AddSeparator();
					panel.AddControl(contextSingleDouble);
					panel.AddSeparator();
				}

				if (addPartsCode)
				{
					contextPartsCode = new SpotPartsPartsCodeControl();
					SpotPartsPartsCodePanel panel2 = partsCodePanel;
					if (panel2 != null)
					{
						contextPartsCode.IsCreatePartsCodeChecked = panel2.IsCreatePartsCodeChecked;
						contextPartsCode.IsCreatePartsCodeEnabled = partsCodePanel.IsCreatePartsCodeEnabled;
						contextPartsCode.PartsCode = partsCodePanel.PartsCode;
						contextPartsCode.PartsSubCode = partsCodePanel.PartsSubCode;
					}
					contextPartsCode.PanelChanged += ContextPartsCodeChanged;
					panel.AddControl(contextPartsCode);
				}

				// The simulation diffuser control is added whenever its ribbon panel exists,
				// independent of the flags.
				if (simulationDiffuserPanel != null)
				{
					contextSimulationDiffuser = new SpotPartsCreateSimulationDiffuserControl();
					contextSimulationDiffuser.IsAirVolume = simulationDiffuserPanel.IsAirVolume;
					contextSimulationDiffuser.AirVolume = simulationDiffuserPanel.AirVolume;
					contextSimulationDiffuser.ApertureRatio = simulationDiffuserPanel.ApertureRatio;
					contextSimulationDiffuser.SurfaceArea = simulationDiffuserPanel.SurfaceArea;
					// When air volume is disabled on the ribbon panel, the control's check box is
					// disabled. Otherwise the enabled state is copied across.
					if (!simulationDiffuserPanel.IsAirVolumeEnabled)
					{
						contextSimulationDiffuser.SetCheckBoxEnabled(false);
					}
					else
					{
						contextSimulationDiffuser.AirVolumeEnabled = simulationDiffuserPanel.AirVolumeEnabled;
					}
					contextSimulationDiffuser.PanelChanged += ContextSimulationDiffuserChanged;
					panel.AddSeparator();
					panel.AddControl(contextSimulationDiffuser);
				}

				if (addButtonBasePoint)
				{
					// The rotation control type follows the dialog name: one plane variant, a
					// second plane variant for the two single-line symbol dialogs, or an axis
					// control otherwise.
					var isMachine = createArg.PartsItem.IsMachineCategory;

					if (Arg.SelectTreeDialogName == "汎用記号[部材]")
					{
						contextControlRotate = new SpotPartsRotateControlPlane();
					}
					else if (Arg.SelectTreeDialogName == "単線記号[部材]" ||
							Arg.SelectTreeDialogName == "電気単線記号[部材]")
					{
						contextControlRotate = new SpotPartsRotateControlPlane2();
					}
					else
					{
						contextControlRotate = new SpotPartsRotateControlAxis(isMachine, false, true);
					}

					// The rotation matrix is reset before the click handlers are attached.
					ResetContextRotateSetMatrix();
					contextControlRotate.ExistResetEvent = true;
					contextControlRotate.ButtonClickEvent += ContextRotateClick;
					contextControlRotate.ButtonResetClickEvent += ContextRotateResetClick;
					contextControlRotate.ButtonRotateByLineClickEvent += ContextRotateByLineClick;
					panel.AddControl(contextControlRotate);
				}

				if (addReverse)
				{
					const string modifyLinear = "汎用記号[部材]";

					// The reverse button is added only when the default dialog is the one named in
					// modifyLinear.
					if (Arg.DefaultDialogName == modifyLinear)
					{
						string tooltipText = "";
						string imageKey = "";
						const string caption = "記号の反転";
						panel.AddButton(caption, tooltipText, imageKey, true, false, OnReverse);
					}
				}

				if (addButtonBasePoint)
				{
					panel.AddSeparator();

					// Both base-point buttons share one enabled state taken from
					// IsAlignmentItemsEnable.
					bool enabled = IsAlignmentItemsEnable();
					string imageKey2 = "basePointChangedButton";
					string tooltipText2 = "";
					const string caption2 = "基準点の変更";
					panel.AddButton(caption2, tooltipText2, imageKey2, enabled, false, OnBasePointChanged);

					string imageKey3 = "basePointResetButton";
					string tooltipText3 = "";
					const string caption3 = "基準点のリセット";
					panel.AddButton(caption3, tooltipText3, imageKey3, enabled, false, OnBasePointReset);
				}

				//
				// 設備部材専用の項目　自動高さ
				//
				if (HeightPanel != null)
				{
					panel.AddSeparator();
					AddHeightPanelToContextPanel(panel);
				}

				if (partsConnectPanel != null)
				{
					// A fresh connect panel is built for the create command and takes its settings
					// from the ribbon's connect panel.
					contextPartsConnectPanel = new PartsConnectPanel(PartsConnectPanel.KindCommand.Create);
					contextPartsConnectPanel.SetRibbonPanel(partsConnectPanel);
					panel.AddControl(contextPartsConnectPanel);
				}

				contextForm.Panel = panel;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rebuilds the preview for the current step on each cursor move. Nothing happens when
		/// there is no cursor point.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (tempItem == null)
			{
				return;
			}

			if (SelectItem == cmdSelectRangePoint)
			{
				OnMoveSelectRangePoint(tempItem);
			}
			else if (SelectItem == cmdSelectPoint ||
					SelectItem == cmdSelectBasePoint)
			{
				// Previous preview entities are discarded before a new one is built. Layer
				// checking is turned off only while the preview is being built.
				CancelUpdateEntities();
				cmdSelectPoint.SelectByEnter = false;
				DisabledCheckLayer = true;

				// If the cursor is not on a point that can be selected, the handler returns. This
				// also skips the tooltip update and leaves DisabledCheckLayer set.
				if (IsSelectingPoint(tempItem))
				{
					if (IsPartsCodeLinked(createArg))
					{
						// The linked machine-number list starts empty on every move in which
						// linking applies.
						machineNumberLinkedList = new System.Collections.Generic.List<uint>();
					}

					// # 機器符号,機器記号の選択前処理
					OnMoveSelectPoint(tempItem);

					if (IsPartsCodeLinked(createArg))
					{
						OnMoveSelectMachineNumberLinkedPoint(tempItem);
					}

					DisabledCheckLayer = false;
					Invalidate();
				}
				else
				{
					return;
				}
			}
			else if (SelectItem == cmdSelectPartsCodePoint)
			{
				CancelUpdateEntities();
				DisabledCheckLayer = true;

				// If there is no preview entity yet, the base entity for the linked machine number
				// is looked up first.
				if (fEntity == null)
				{
					fEntity = GetBaseEntityForMachineNumberLinkedCreate();
				}

				// # 機器符号,機器記号の選択前処理
				OnMoveSelectMachineNumberLinkedPoint(tempItem);

				DisabledCheckLayer = false;
				Invalidate();
			}

			UpdateToolTipText(tempItem);
		}

		/// <summary>
		/// Draws the range rectangle from its first corner to the cursor. Nothing is drawn before
		/// the first corner is clicked.
		/// </summary>
		void OnMoveSelectRangePoint(SelectedPoint tempItem)
		{
			if (0 < cmdSelectRangePoint.Count)
			{
				// #アイアンラバーを作成する
				rubberItem.Clear();
				AddRubberRectangle(cmdSelectRangePoint[0], tempItem);
			}			

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Updates the symbol size display first. It then builds the preview either in connect mode
		/// or according to spotType.
		/// </summary>
		private void OnMoveSelectPoint(SelectedPoint tempItem)
		{
			SetDesignSymbolPanelSize(tempItem);

			var arg = createArg;
			if (arg.IsConnectMode)
			{
				OnMoveSelectPointInDuctConnectMode(tempItem);
			}
			else
			{
				// Each range builder may change createArg.Parameter. Reassigning the Clone()
				// result taken here afterwards means a replacement made by a builder does not
				// carry over to the next move.
				var parameter = arg.Parameter.Clone();

				switch (spotType)
				{
					case SpotPartsAlignmentPanel.SpotTypes.RangeRectangle:

						OnMoveSelectPointInRangeRectangle(tempItem);
						break;

					case SpotPartsAlignmentPanel.SpotTypes.RangeSelectPoint:

						OnMoveSelectPointInRangePolygonSelectPoint(tempItem);
						break;

					case SpotPartsAlignmentPanel.SpotTypes.RangeSelectEntity:

						OnMoveSelectPointInRangePolygonSelectEntity(tempItem);
						break;

					default:

						OnMoveSelectPointOther(tempItem);
						break;
				}

				createArg.Parameter = parameter;

				// The design-symbol center-line rubber needs a viewport on the cursor point.
				if (designSymbolPanel != null && tempItem != null)
				{
					if (tempItem.Viewport != null)
					{
						CreateDesignSymbolCenterLineRubber(tempItem);
					}
				}
			}

			// In design-symbol mode, symbols at the same XY position are offset so they do not
			// overlap the preview.
			if (IsDesignSymbolMode() && fEntity != null)
			{
				SetOffsetToSameXYElectricDesignSymbols(tempItem);
			}
		}

		/// <summary>
		/// Connect-mode preview. After at least one click, the cursor is connected as the next
		/// route end. Before any click, the cursor itself is treated as the first connection.
		/// </summary>
		private void OnMoveSelectPointInDuctConnectMode(SelectedPoint tempItem)
		{
			if (0 < cmdSelectPoint.Count)
			{
				var count = cmdSelectPoint.Count;
				FacilityEntity facilityEntity = null;
				ChainedItem connectChainedItem = null;

				if (tempItem != null)
				{
					// Only connect, flow-in and flow-out point properties produce a chained item
					// to connect to.
					var propertyName = StringConvert.GetParameterName(tempItem.PropertyName);

					if (propertyName == "ConnectPoint" ||
						propertyName == "FlowInPoint" ||
						propertyName == "FlowOutPoint")
					{
						connectChainedItem = GetChainedItem(tempItem,
															ref facilityEntity);
					}
					else
					{
						connectChainedItem = null;
					}
				}

				// 既存のサポート設備に一つ目の点は必要な場合はパーツコネクトが接続先になる
				if (0 < cmdSelectPoint.Count &&
					selectedChainedItems[0] == null)
				{
					// When slot 0 holds no chained item, the first click is a free part
					// connection, so route slots are counted one lower. For example, with two
					// clicks and an empty slot 0, count becomes 1.
					count--;
				}

				// On the very first move after a free first click, slot 0 is left empty rather
				// than overwritten by the cursor's chained item.
				if (cmdSelectPoint.Count != 1 || selectedChainedItems[0] != null)
				{
					selectedChainedItems[count] = connectChainedItem;
					selectedRoutes[count] = facilityEntity;
				}

				//
				// クロスダクト等でEntityにより接続順が異なる場合は
				// 座標値から最終的な接続順を決定する
				//
				if (ConnectSelectedEntity(selectedChainedItems[count],
										count,
										tempItem,
										tempItem.Normal,
										createArg.Parameter) == false)
				{
					selectedChainedItems[count] = null;
					selectedRoutes[count] = null;
				}

				createArg.PartsItem = dialog.GetPartsItem();

				//
				// マトリックスを計算
				//
				if (0 < cmdSelectPoint.Count)
				{
					// The orientation comes from the points when slot 0 is empty: first click to
					// cursor after one click, or first to second click otherwise. When slot 0 is
					// filled, it comes from the first click along that chained item's vector.
					var firstChainedItem = selectedChainedItems[0];
					
					if (firstChainedItem == null)
					{
						// パーツコネクト向きをセット
						if (cmdSelectPoint.Count == 1)
						{
							var vector = cmdSelectPoint[0].Point;
							SetMatrixByPoint(cmdSelectPoint[0].Point, tempItem.Point, tempItem);
							var tempVector = tempItem.Point - vector;
							SelectedConnectPoints(tempVector, tempItem);
						}
						else
						{
							SetMatrixByPoint(cmdSelectPoint[0].Point, cmdSelectPoint[1].Point, tempItem);
							var tempVector = cmdSelectPoint[1].Point - cmdSelectPoint[0].Point;
							SelectedConnectPoints(tempVector, tempItem);
						}
					}
					else
					{
						//
						// 開始点を修正
						//
						var fromPoint = cmdSelectPoint[0].Point + firstChainedItem.Vector;
						SetMatrixByPoint(cmdSelectPoint[0].Point, fromPoint, tempItem);

						//
						// 開始点の向きを取得
						//
						var vector = selectedChainedItems[0].Vector;
						SelectedConnectPoints(vector, tempItem);
					}
				}
				else
				{
					var v = dialog.GetConnectDefaultVector();
					SelectedConnectPoints(v, tempItem);
				}

				CancelUpdateEntities();
				cmdSelectPoint.SelectByEnter = false;

				var selectPoint = cmdSelectPoint;
				var selectPoint2 = cmdSelectPoint;
				// Both arguments are the first clicked point.
				CreateEntityBase(selectPoint2[0], selectPoint[0]);
				ConnectRoute(tempItem);
			}
			else
			{
				// # ダイアログ・コントロールのパラメータを取得
				createArg.Parameter = dialog.GetSpotPartsParameters();

				// Before any click, only slot 0 is used. When connection fails, the slot is
				// cleared so a stale route is not kept.
				if (tempItem != null)
				{
					FacilityEntity facilityEntity = null;
					var propertyName = StringConvert.GetParameterName(tempItem.PropertyName);

					if (propertyName == "ConnectPoint" ||
						propertyName == "FlowInPoint" ||
						propertyName == "FlowOutPoint")
					{
						selectedChainedItems[0] = GetChainedItem(tempItem, ref facilityEntity);
					}
					else
					{
						selectedChainedItems[0] = null;
					}

					selectedRoutes[0] = facilityEntity;
					if (ConnectSelectedEntity(selectedChainedItems[0],
											0, // 0固定でないとバグが発生
											tempItem,
											tempItem.Normal,
											createArg.Parameter) == false)
					{
						selectedChainedItems[0] = null;
						selectedRoutes[0] = null;
					}

					createArg.PartsItem = dialog.GetPartsItem();

					//
					// マトリックスを計算
					//
					var secondChainedItem = selectedChainedItems[0];
					// A chained item orients the part along its vector from the cursor. Without
					// one, the rotation is reset to identity.
					if (secondChainedItem != null)
					{
						//
						// 開始点の向きを取得
						//
						var vector = selectedChainedItems[0].Vector;
						SelectedConnectPoints(vector, tempItem);

						//
						// 終了点の向きを取得
						//
						var toPoint = tempItem.Point + selectedChainedItems[0].Vector;
						SetMatrixByPoint(tempItem.Point, toPoint, tempItem);
					}
					else
					{
						var matrix = Matrix.Identity;
						createArg.RotateMatrix = matrix;
					}
				}

				CreateEntityBase(tempItem, tempItem);
				ConnectRoute(tempItem);
			}
		}


		/// <summary>
		/// One corner: the rectangle follows the cursor. Two corners: the rectangle is fixed and
		/// the part is previewed within its edges. Other counts draw nothing.
		/// </summary>
		private void OnMoveSelectPointInRangeRectangle(SelectedPoint tempItem)
		{
			switch (cmdSelectPoint.Count)
			{
				case 1:

					rubberItem.Clear();
					AddRubberRectangle(cmdSelectPoint[0],
									tempItem);
					SetMsgText();

					break;

				case 2:

					rubberItem.Clear();
					AddRubberRectangle(cmdSelectPoint[0], cmdSelectPoint[1]);
					var edge = new PointArray();
					edge.Add(rubberRectangle.Shape.Edges);
					CreateEntityBaseSelectBasePoint(tempItem, edge);
					SetMsgText();
					break;
			}
		}

		/// <summary>
		/// Before the polygon is closed, the cursor is drawn as an extra vertex (count + 1). Once
		/// setRangePolygon is set, the clicked vertices alone form the range and the placement is
		/// previewed inside them.
		/// </summary>
		private void OnMoveSelectPointInRangePolygonSelectPoint(SelectedPoint tempItem)
		{
			if (setRangePolygon == false)
			{
				AddRubberPolygonForSelectPoint(tempItem, cmdSelectPoint.Count + 1);
			}
			else
			{
				AddRubberPolygonForSelectPoint(tempItem, cmdSelectPoint.Count);
				CreateEntityBaseSelectBasePoint(tempItem, rubberPolygon.Points);
			}

			SetMsgText();
		}

		/// <summary>
		/// The polygon comes from the picked entities. Only the base point follows the cursor.
		/// </summary>
		private void OnMoveSelectPointInRangePolygonSelectEntity(SelectedPoint tempItem)
		{
			rubberItem.Clear();
			rubberItem.Add(rubberPolygon);
			Invalidate();

			// The cursor is copied into cmdSelectedPoint and remembered in tempSelectedPoint. When
			// there is no cursor point, the last remembered point is reused.
			var selectedPoint = new SelectedPoint();
			cmdSelectedPoint = selectedPoint;

			if (tempItem != null)
			{
				selectedPoint.Copy(tempItem);
				tempSelectedPoint.Copy(tempItem);
			}
			else
			{
				selectedPoint.Copy(tempSelectedPoint);
			}

			CreateEntityBaseSelectBasePoint(tempItem, rubberPolygon.Points);
			SetMsgText();
		}

		/// <summary>
		/// After the first click, the preview spans from that click to the cursor. Before it, the
		/// cursor is both ends.
		/// </summary>
		private void OnMoveSelectPointOther(SelectedPoint tempItem)
		{
			if (0 < cmdSelectPoint.Count)
			{
				CreateEntityBase(cmdSelectPoint[0], tempItem);
			}
			else
			{
				CreateEntityBase(tempItem, tempItem);
			}
		}

		/// <summary>
		/// Keeps a copy of the cursor as the parts-code point, then previews the linked machine
		/// number there.
		/// </summary>
		private void OnMoveSelectMachineNumberLinkedPoint(SelectedPoint tempItem)
		{
			if (tempItem == null)
			{
				return;
			}

			var selectedPoint = new SelectedPoint();
			cmdSelectedPartsCodePoint = selectedPoint;
			selectedPoint.Copy(tempItem);

			CreateMachineNumberLinked(tempItem);
			SetMsgText();
		}

		/// <summary>
		/// ビューのスケールが変更した場合は、設備記号サイズ表示を更新する
		/// </summary>
		private void SetDesignSymbolPanelSize(SelectedPoint tempItem)
		{
			// Returns early when the panel is missing or disabled, or when the cursor has no
			// viewport, because the size depends on the view scale.
			var panel = designSymbolPanel;
			if (panel == null || panel.Enabled == false)
			{
				return;
			}

			if (tempItem == null)
			{
				return;
			}

			var viewport = tempItem.Viewport;
			if (viewport == null)
			{
				return;
			}
			// ViewScale is the reciprocal of the viewport scale. For example, a scale of 0.01
			// gives 100.
			designSymbolPanel.ViewScale = 1.0 / viewport.Scale;

			// Square mode shows height and width separately from the symbol size transformed by
			// DefaultMatrix. Abs keeps both positive when the matrix flips an axis. All values are
			// rounded to two decimals.
			if (designSymbolPanel.IsSquareSizeMode)
			{
				var arg = createArg;
				var point = new Point(arg.SymbolSizeX, arg.SymbolSizeY, arg.SymbolSizeZ);
				point *= createArg.DefaultMatrix;

				// Valves take the size from the valve table divided by 2.6. Dampers and air-volume
				// parts take half the damper table value. For example, a damper table value of 4
				// gives 2, so a point.X of 1.5 shows a width of 3.
				if (createArg.PartsItem.ParentFolder.ClassName == "Valve")
				{
					var viewScale = 1d / tempItem.Viewport.Scale;
					var viewSize = SingleLineSetting.PurposeSymbolSizeValves.GetSymbolSize(viewScale);

					viewSize = viewSize / 2.6;

					designSymbolPanel.DisplaySizeH = System.Math.Abs(Calc.Round(point.Y * viewSize, 2));
					designSymbolPanel.DisplaySizeW = System.Math.Abs(Calc.Round(point.X * viewSize, 2));
				}
				else if (createArg.PartsItem.ParentFolder.ClassName == "Damper" ||
						createArg.PartsItem.ParentFolder.ClassName == "AirVolume")
				{
					var viewScale = 1d / tempItem.Viewport.Scale;
					var viewSize = SingleLineSetting.PurposeSymbolSizeDampers.GetSymbolSize(viewScale);

					viewSize = viewSize * 0.5;

					designSymbolPanel.DisplaySizeH = System.Math.Abs(Calc.Round(point.Y * viewSize, 2));
					designSymbolPanel.DisplaySizeW = System.Math.Abs(Calc.Round(point.X * viewSize, 2));
				}
				else
				{
					// Other parts scale the height by SymbolRatioByViewScaleH and the width by
					// SymbolRatioByViewScale. A missing ratio leaves a factor of 1.
					var scale = 1.0;
					if (createArg.SymbolRatioByViewScaleH != null)
					{
						var value = 1d / tempItem.Viewport.Scale;
						scale = createArg.SymbolRatioByViewScaleH.GetSymbolRatio(value);
					}
					var scale2 = 1.0;
					if (createArg.SymbolRatioByViewScale != null)
					{
						var value = 1d / tempItem.Viewport.Scale;
						scale2 = createArg.SymbolRatioByViewScale.GetSymbolRatio(value);
					}
					designSymbolPanel.DisplaySizeH = System.Math.Abs(Calc.Round(point.Y * scale, 2));
					designSymbolPanel.DisplaySizeW = System.Math.Abs(Calc.Round(point.X * scale2, 2));
				}
			}
			else
			{
				if (createArg.PartsItem.ParentFolder.ClassName == "Valve")
				{
					var viewScale = 1d / tempItem.Viewport.Scale;
					var viewSize = SingleLineSetting.PurposeSymbolSizeValves.GetSymbolSize(viewScale);

					// The single-size mode applies the same valve, damper and ratio factors to
					// SymbolSize.
					designSymbolPanel.DisplaySize = System.Math.Abs(Calc.Round(createArg.SymbolSize * viewSize / 2.6, 2));
				}
				else if (createArg.PartsItem.ParentFolder.ClassName == "Damper" ||
						createArg.PartsItem.ParentFolder.ClassName == "AirVolume")
				{
					var viewScale = 1d / tempItem.Viewport.Scale;
					var viewSize = SingleLineSetting.PurposeSymbolSizeDampers.GetSymbolSize(viewScale);

					designSymbolPanel.DisplaySize = System.Math.Abs(Calc.Round(createArg.SymbolSize * viewSize * 0.5, 2));
				}
				else
				{
					var scale = 1.0;
					if (createArg.SymbolRatioByViewScale != null)
					{
						var value = 1d / tempItem.Viewport.Scale;
						scale = createArg.SymbolRatioByViewScale.GetSymbolRatio(value);
					}

					designSymbolPanel.DisplaySize = System.Math.Abs(Calc.Round(createArg.SymbolSize * scale, 2));

				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// When the cursor leaves, the cursor names are cleared and any preview entity is
		/// discarded.
		/// </summary>
		public override void OnLeavePoint()
		{
			cmdSelectPoint.CursorName = "";
			cmdSelectBasePoint.CursorName = "";

			if (fEntity == null && machineNumberEntity == null)
			{
				if (0 < rubberItem.Count)
				{
					rubberItem.Clear();
				}
			}
			else
			{
				CancelUpdateEntities();
				cmdSelectPoint.SelectByEnter = false;

				fEntity = null;
				machineNumberEntity = null;
				rubberItem.Clear();
			}

			// Rubber shapes that belong to fixed input are put back: the rectangle once both
			// corners are clicked, or the polygon once it is closed.
			if (spotType == SpotPartsAlignmentPanel.SpotTypes.RangeRectangle)
			{
				if (cmdSelectPoint.Count == 2)
				{
					rubberItem.Add(rubberRectangle);
				}
			}
			else if (setRangePolygon)
			{
				rubberItem.Add(rubberPolygon);
			}

			Invalidate();
		}
	}
}
