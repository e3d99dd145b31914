/*
 * Handles the input events of the piping route command: parameter text fills the panels, Enter
 * commits the route built from the selected point, Back steps through a stack of back records, and
 * pointer movement rebuilds a temporary preview. Each build attempt follows one pattern: cancel
 * pending updates, back up the cancel info, call SetEntity, and cancel again if it fails. A first
 * attempt that sets changeShapeType gets one retry. The handlers share basePointFlag,
 * backInfoList, the change* fields and materialMode, which selects behaviour per mode. After a
 * commit, or a Back past the base point, the per-route fields return to their defaults for the
 * next route.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	public partial class PipingCreate : FacilityCommand
	{
		/// <summary>
		/// Maps a parameter ID to the matching panel setting and ignores unknown IDs. For layer,
		/// size, size1 and size2 an empty value leaves the panel as it is, while sd, sloop, height,
		/// floor and notconnect apply the value as given.
		/// </summary>
		public override void OnSetParameter(string paramID, string value)
		{
			if (paramID == "layer")
			{
				if (!string.IsNullOrEmpty(value))
				{
					SetLayerInConsiderationOfKubun(value);
				}
			}
			else if (paramID == "size")
			{
				if (!string.IsNullOrEmpty(value))
				{
					if (materialMode == 6)//冷媒配管はサイズ1、材料1
					{
						//冷媒配管のサイズ1は外径値
						ValueBox sizeRefList = new ValueBox();
						// Copies the size1 candidates into a temporary ValueBox so they can be
						// scanned in combo order.
						panel.CopyToSize1ComboBox(sizeRefList);
						// Picks the first candidate at least as large as the requested value,
						// which relies on the candidates being ascending; for example, value 10
						// with candidates 6.35, 9.52 and 12.7 selects 12.7.
						foreach (string refSize in sizeRefList.Items)
						{
							if (StringConvert.ToDouble(value) <= StringConvert.ToDouble(refSize))
							{
								panel.Size1Text = refSize;
								GC.KeepAlive(this);
								return;
							}
						}
						// A value above every candidate falls back to the last, largest candidate;
						// this needs the list to hold at least one item.
						int iMax = sizeRefList.Items.Count - 1;
						panel.Size1Text = sizeRefList.Items[iMax].ToString();
					}
					else
					{
						// Space-separated tokens fill size1, size2 and size3 in order; for
						// example, "100 50" sets size1 to 100 and size2 to 50 and leaves size3
						// unchanged, and tokens past the third are ignored.
						string[] sizes = value.Split(' ');
						if (sizes != null)
						{
							if (sizes.Length > 0)
							{
								panel.Size1Text = sizes[0];
							}
							if (sizes.Length > 1)
							{
								panel.Size2Text = sizes[1];
							}
							if (sizes.Length > 2)
							{
								panel.Size3Text = sizes[2];
							}
						}
					}
				}
			}
			else if (paramID == "size1")
			{
				if (!string.IsNullOrEmpty(value))
				{
					panel.Size1Text = value;
				}
			}
			else if (paramID == "size2")
			{
				if (!string.IsNullOrEmpty(value))
				{
					panel.Size2Text = value;
				}
			}
			else if (paramID == "material")
			{
				// In material mode 8 the value is matched by exact name against the article mark
				// material candidates; with no match the wiring material stays as it was.
				if (materialMode == 8)
				{
					foreach (WiringMaterialInfo info in this.ArticleMarkSetting.MaterialCandidate.MaterialInfos)
					{
						if (info.MaterialName == value)
						{
							panel.WiringMaterial = info;
							break;
						}
					}
				}
				else
				{
					panel.SetPartsSubSet(value);
				}
			}
			else if (paramID == "sd")
			{
				// Any value other than exactly "Single", including null, selects Double.
				if (value == "Single")
				{
					panel.SingleMode = PipingCreatePanel.SingleModeFlag.Single;
				}
				else
				{
					panel.SingleMode = PipingCreatePanel.SingleModeFlag.Double;
				}
			}
			else if (paramID == "sloop")
			{
				angleSettingPanel.SlopeText = value;
			}
			else if (paramID == "height")
			{
				settingPanel.RouteHeightText = value;
			}
			else if (paramID == "floor")
			{
				settingPanel.BaseFloorName = value;
			}
			else if (paramID == "notconnect")
			{
				conditionPanel.NoConnect = StringConvert.ToBoolean(value);
			}
		}

		/// <summary>
		/// Commits the entity for the current selection, then resets the per-route state; with no
		/// selected point and no base point, Enter just ends the command.
		/// </summary>
		public override void OnEnter()
		{
			// With the back records cleared, a later Back finds no record and falls through to a
			// plain Undo instead of restoring a base point.
			backInfoList.Clear();
			if (selectPoint.Count == 0 && !basePointFlag)
			{
				CommandEnd();
				return;
			}

			// Drops any preview left by OnMovePoint so the commit builds from the stored state.
			CancelUpdateEntities();
			selectPoint.SelectByEnter = false;
			keepPoint = null;
			keepExternalID = 0;
			keepSearchEntityID = 0;

			// Taken before SetEntity because SetEntity may set changeShapeType; if the first
			// attempt fails and has just set a shape type, the cancel info is restored and the
			// build is retried once with it.
			bool noShapeType = string.IsNullOrEmpty(changeShapeType);
			BackupCancelInfo();
			bool created = SetEntity(null);
			if (!created)
			{
				CancelUpdateEntities();
				selectPoint.SelectByEnter = false;
				if (noShapeType && !string.IsNullOrEmpty(changeShapeType))
				{
					RestoreCancelInfo();
					BackupCancelInfo();
					created = SetEntity(null);
				}
				if (!created)
				{
					// Both attempts failed, so the stocked messages are flushed to the user and
					// the pending updates are discarded.
					Application.Message.Stock.Flush();
					CancelUpdateEntities();
					selectPoint.SelectByEnter = false;
				}
			}

			if (created)
			{
				settingPanel.UpdateLevelUpHeight();
				settingPanel.DuctORBox = false;
				if (materialMode == 2 && !string.IsNullOrEmpty(changeShapeType))
				{
					// In material mode 2 the entity is rebuilt with useSaddle forced on in two
					// cases: a T branch that raised the question with no saddle and no shape path,
					// or a vertical B-90. For the vertical case the shape comes from the special
					// branch folder with type B, and the caller's useSaddle is put back whether or
					// not the rebuild succeeds.
					if ((changeShapeType.StartsWith("T") && changeQuestion && !useSaddle && string.IsNullOrEmpty(shapePath))
						|| (changeShapeType == "B-90" && changeVertical))
					{
						if (changeVertical)
						{
							shapePath = PartsID.GetElRackFittingSpBranchFolderPartsID().FolderFullID;
							shapeType = "B";
						}
						bool saddle = useSaddle;
						useSaddle = true;
						CancelUpdateEntities();
						selectPoint.SelectByEnter = false;
						RestoreCancelInfo();
						if (!SetEntity(null))
						{
							CancelUpdateEntities();
							selectPoint.SelectByEnter = false;
						}
						useSaddle = saddle;
					}
				}
				// For material modes below 2, volume data is recalculated from every container
				// node with a non-zero ID.
				if (container.Nodes != null && materialMode < 2)
				{
					DbEntities entities = new DbEntities();
					foreach (ContainerNode node in container.Nodes.GetAllNodes())
					{
						if (node.ID != 0)
						{
							entities.Add(FindEntity(node.ID));
						}
					}
					Calc_UpdateVolumeData(materialMode, entities);
				}
				if (panel.IsElCableZeroSize())
				{
					Application.Message.Error("配線材料の外径サイズ(Φ)が設定されていません。外径サイズ(Φ)10mmで作図しました。");
				}
				// The update is flushed only after every rebuild has finished, which makes the
				// change permanent.
				FlushUpdateEntities();
				selectPoint.SelectByEnter = false;
				if (insulationAndFlowPanel != null && insulationAndFlowPanel.FlowReverse)
				{
					insulationAndFlowPanel.FlowReverse = false;
				}
				if (editSubset)
				{
					SavePartsSubSetID();
				}
				if (materialMode == 0)
				{
					SaveSlope();
				}
				if (materialMode <= 1)
				{
					SaveInsulation();
				}
			}

			// These recalculations run whether or not anything was created.
			if (materialMode == 0)
			{
				Calc_UpdateLiftingHeight();
			}
			else if (materialMode == 1)
			{
				Calc_UpdateStaticPressure();
			}
			Invalidate();
			if (angleSettingPanel != null)
			{
				angleSettingPanel.SetDefaultBend();
				angleSettingPanel.EnabledBend = false;
			}
			// OnBack performs the same reset when it leaves a base point, so the two field lists
			// should stay matching.
			ClearEdgeTypePath();
			changeShapeType = "";
			changeSubsetID = 0;
			noPanelSubsetID = 0;
			changeChainedItems = null;
			changeShapePath = "";
			changeVertical = false;
			changeQuestion = false;
			elAddRoute = false;
			destinationInfo.Enabled = false;
			startTypeChangeInfo.Enabled = false;
			endTypeChangeInfo.Enabled = false;
			lastconnectCount = 0;
			shapeType = "";
			shapePath = "";
			ductJointData = null;
			reverse = false;
			// A shape type chosen for the last vertical route takes priority over an earlier one.
			// The choice survives in ioverticalRouteShapeType while the button flags and types are
			// cleared.
			if (lastverticalRouteSetButton)
			{
				ioverticalRouteShapeType = lastverticalRouteShapeType;
			}
			else if (verticalRouteSetButton)
			{
				ioverticalRouteShapeType = verticalRouteShapeType;
			}
			verticalRouteSetButton = false;
			lastverticalRouteSetButton = false;
			verticalRouteShapeType = "";
			lastverticalRouteShapeType = "";
			sameHeight = false;
			keepLastConnectID = 0;
			sCommandName = "Cmd.Facility.PipingCreate";
			eCommandName = "Cmd.Facility.PipingCreate";
			keepPoint = null;
			keepExternalID = 0;
			keepSearchEntityID = 0;
			trackerViewport = null;
			basePointNormal = Point.ZVector;
			verticalVectorOn = false;
			editLayerFlag = false;
			editPurposeFlag = false;
			editSubset = false;
			editSingleDouble = false;
			editFlangType = false;
			editDisplayLevel = false;
			editSlope = false;
			editHeight = false;
			editSize = false;
			// Puts back the angle pitch that OnBack saved before forcing the pitch to 180.
			if (!string.IsNullOrEmpty(strReviseMode))
			{
				selectPoint.Panel.AnglePitch = strReviseMode;
				strReviseMode = "";
			}
			if (updnPanel != null)
			{
				updnPanel.FlatHeightPlan();
			}
			uint subsetID = GetPartsSubSetID();
			// The stored subset ID is applied in every mode except material mode 1, and except
			// material mode 5 when pipeKind is 7.
			if (subsetID != 0 && materialMode != 1 && (materialMode != 5 || pipeKind != 7))
			{
				panel.PartsSubSetID = subsetID;
				editSubset = false;
			}
			if (materialMode > 1)
			{
				panel.SingleMode = PipingCreatePanel.SingleModeFlag.Double;
			}
			selectPoint.SetBasePoint();
			container = null;
			connectID = 0;
			connectNo = 0;
			basePointFlag = false;
			if (updnPanel != null)
			{
				updnPanel.EnabledFlatButton(false);
			}
			heightCoercionUpdateFlag = false;
			textEntity = null;
			textFlag = false;
			LoadSlope();

			// The end flag is checked only after the state has been reset.
			if (commandEndFlag)
			{
				CommandEnd();
				return;
			}
			panel.RemoveRefrigerantPipSize();
			panel.UpdateSelectedConnectSize();
			if (auteConnectHeightMode)
			{
				settingPanel.ConnectHeightMode = false;
			}
			settingPanel.UpdateSelectedConnectHeight();
			auteConnectHeightMode = false;
			selectPoint.Clear();
			// Backs up the fresh state so the first preview of the next route can restore to it.
			BackupCancelInfo();
			if (Application.get_Debug("PipingCreateNodes"))
			{
				ClearDummySelectEntity();
			}
		}

		/// <summary>
		/// Enter is disabled when a base point is set at the panel height and fewer than two back
		/// records exist, with a pending command end counting as one record. For example, one
		/// record without the end flag gives a count of 1 and disables Enter; with the end flag the
		/// count is 2 and Enter stays enabled.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			if (basePointFlag && settingPanel != null)
			{
				int count = backInfoList.Count;
				if (commandEndFlag)
				{
					count++;
				}
				if (Calc.IsNearValue(basePoint.Z, settingPanel.Height) && count < 2)
				{
					status.Enabled = false;
				}
			}
		}

		public override void OnBack()
		{
			// Read before the reset below clears basePointFlag, because the final branch needs it.
			bool wasBasePoint = basePointFlag;
			// An active base point abandons the route in progress, using the same reset as
			// OnEnter.
			if (basePointFlag)
			{
				ClearEdgeTypePath();
				changeShapeType = "";
				changeSubsetID = 0;
				noPanelSubsetID = 0;
				changeChainedItems = null;
				changeShapePath = "";
				changeVertical = false;
				changeQuestion = false;
				elAddRoute = false;
				destinationInfo.Enabled = false;
				startTypeChangeInfo.Enabled = false;
				endTypeChangeInfo.Enabled = false;
				lastconnectCount = 0;
				shapeType = "";
				shapePath = "";
				ductJointData = null;
				reverse = false;
				if (lastverticalRouteSetButton)
				{
					ioverticalRouteShapeType = lastverticalRouteShapeType;
				}
				else if (verticalRouteSetButton)
				{
					ioverticalRouteShapeType = verticalRouteShapeType;
				}
				verticalRouteSetButton = false;
				lastverticalRouteSetButton = false;
				verticalRouteShapeType = "";
				lastverticalRouteShapeType = "";
				sameHeight = false;
				keepLastConnectID = 0;
				sCommandName = "Cmd.Facility.PipingCreate";
				eCommandName = "Cmd.Facility.PipingCreate";
				keepPoint = null;
				keepExternalID = 0;
				keepSearchEntityID = 0;
				trackerViewport = null;
				basePointNormal = Point.ZVector;
				verticalVectorOn = false;
				selectPoint.SetBasePoint();
				container = null;
				connectID = 0;
				connectNo = 0;
				basePointFlag = false;
				if (updnPanel != null)
				{
					updnPanel.EnabledFlatButton(false);
				}
				heightCoercionUpdateFlag = false;
				textEntity = null;
				textFlag = false;
			}

			if (backInfoList.Count > 0)
			{
				// Pops the latest back record; a null record stops here with nothing undone.
				PipingCreateBackInfo info = backInfoList[backInfoList.Count - 1];
				backInfoList.RemoveAt(backInfoList.Count - 1);
				if (info == null)
				{
					return;
				}
				// Each UndoOnly record costs one Undo, and records are popped until one of another
				// mode appears; running out of flushed changes or of records ends the command. For
				// example, a stack of UndoRubber, UndoOnly, UndoOnly (top last) undoes twice, then
				// handles the UndoRubber below.
				if (info.BackMode == PipingCreateBackMode.UndoOnly)
				{
					do
					{
						if (FlushCount <= 0)
						{
							CommandEnd();
							return;
						}
						Undo();
						if (backInfoList.Count <= 0)
						{
							CommandEnd();
							return;
						}
						info = backInfoList[backInfoList.Count - 1];
						backInfoList.RemoveAt(backInfoList.Count - 1);
					}
					while (info.BackMode == PipingCreateBackMode.UndoOnly);
				}

				// UndoRubber undoes one flush and restores the point, vector, viewport and normal
				// saved in the record, so the rubber band resumes from there.
				if (info.BackMode == PipingCreateBackMode.UndoRubber)
				{
					if (FlushCount > 0)
					{
						Undo();
						// In material modes 2 and up, the panel's subset may no longer exist after
						// the undo, so it falls back to the layer's subset.
						if (materialMode >= 2 && FindEntity(panel.PartsSubSetID) == null)
						{
							panel.PartsSubSetID = GetLayerPartsSubSetID();
						}
						FacilityEntity entity = FindEntity(info.ID) as FacilityEntity;
						if (entity != null)
						{
							bool rubberBack = false;
							// The container is restored only if another UndoRubber record is still
							// on the stack, meaning the route continues from an earlier rubber
							// point.
							if (backInfoList.Count > 0)
							{
								foreach (PipingCreateBackInfo backInfo in backInfoList)
								{
									if (backInfo.BackMode == PipingCreateBackMode.UndoRubber)
									{
										rubberBack = true;
									}
								}
								if (rubberBack)
								{
									container = FindEntity(entity.ContainerID) as Container;
								}
							}
						}
						connectID = info.ID;
						connectNo = info.No;
						basePoint = info.Point;
						baseVector = info.Vector;
						trackerViewport = info.Viewport;
						basePointNormal = info.Normal;
						basePointFlag = true;
						if (updnPanel != null)
						{
							updnPanel.EnabledFlatButton(true);
						}
						SetBasePoint(basePoint, baseVector);
						SetPanelHeight(basePoint.Z);
						SetPlanBaseHeight();
						if (container == null)
						{
							FacilityEntity connectEntity = null;
							ChainedItem chainedItem = null;
							ContainerNode node = null;
							ChainedItem otherItem = null;
							GetEntityData(connectID, connectNo, basePoint, ref connectEntity, ref chainedItem, ref node, ref otherItem);
							// The angle pitch is forced to 180 in one case: there is no container,
							// the base normal is vertical, and the connected item is horizontal,
							// one-way, and not on a route node that can both change parts and
							// turn. Only the first saved pitch is kept in strReviseMode for
							// OnEnter to put back.
							if (basePointNormal.IsParallel(Point.ZVector) && chainedItem != null && !chainedItem.Vector.IsParallel(Point.ZVector))
							{
								if (selectPoint != null && selectPoint.Panel != null && connectNo > 0
									&& (node == null || (!node.Movement.IsRoute() && (!node.Movement.CanChangeParts() || !node.Movement.CanTurn())))
									&& chainedItem.IsOneWayScope())
								{
									if (string.IsNullOrEmpty(strReviseMode))
									{
										strReviseMode = selectPoint.Panel.AnglePitch;
									}
									selectPoint.Panel.AnglePitch = "180.0";
								}
							}
						}
					}
					else
					{
						CommandEnd();
					}
				}
			}
			else if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
				if (materialMode > 1)
				{
					panel.SingleMode = PipingCreatePanel.SingleModeFlag.Double;
				}
				// In add mode with base entities, leaving a base point returns to the first
				// operation message instead of ending the command.
				if (addMode && baseEntities != null && wasBasePoint)
				{
					SetOperationMessage(0);
				}
				else
				{
					CommandEnd();
				}
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// Rebuilds the preview at the hover point without flushing; RestoreCancelInfo(false)
		/// follows each attempt so the stored state is kept for the next move.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (Application.Debug && Application.get_Debug("ラバーOFF"))
			{
				return;
			}

			// In add mode before a base point is chosen, the rubber drawn from the base entities
			// is rebuilt before the regular preview.
			if (addMode && baseEntities != null && !basePointFlag)
			{
				rubberItem.Clear();
				rubberItem.Visible = false;
				CreateRubber(tempItem);
			}

			// tempMode stays set only while the preview builds run.
			tempMode = true;
			ChainedItem toolTipItem = null;
			int count = 0;
			// A second pass runs only when the first leaves changeShapeType empty, so there are at
			// most two passes.
			do
			{
				bool noShapeType = string.IsNullOrEmpty(changeShapeType);
				CancelUpdateEntities();
				selectPoint.SelectByEnter = false;
				BackupCancelInfo();
				if (!SetEntity(tempItem))
				{
					CancelUpdateEntities();
					selectPoint.SelectByEnter = false;
					toolTipItem = null;
				}
				else
				{
					noShapeType = false;
					toolTipItem = GetChainedItemForToolTip();
				}
				RestoreCancelInfo(false);

				// The same one-time retry as OnEnter, used when the first attempt set a shape
				// type.
				if (noShapeType && !string.IsNullOrEmpty(changeShapeType))
				{
					BackupCancelInfo();
					bool created = SetEntity(tempItem);
					if (!created)
					{
						CancelUpdateEntities();
						selectPoint.SelectByEnter = false;
						toolTipItem = null;
					}
					else
					{
						toolTipItem = GetChainedItemForToolTip();
					}
					RestoreCancelInfo(false);

					// For pipe kinds 1 to 3, the type from LoadTypePath (or changeShapeType when
					// it yields none) sets the target type: B selects bump and T selects branch. A
					// successful preview is then rebuilt once so it reflects that target.
					if (pipeKind == 1 || pipeKind == 2 || pipeKind == 3)
					{
						string type = null;
						string path = null;
						SettingsProvider jointData = new SettingsProvider();
						LoadTypePath(changeSubsetID, changeShapeType, changeShapePath, ref type, ref path, jointData);
						if (string.IsNullOrEmpty(type))
						{
							type = changeShapeType;
						}
						if (type.StartsWith("B"))
						{
							settingPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.DuctBump;
							if (created)
							{
								CancelUpdateEntities();
								selectPoint.SelectByEnter = false;
								BackupCancelInfo();
								if (!SetEntity(tempItem))
								{
									CancelUpdateEntities();
									selectPoint.SelectByEnter = false;
									toolTipItem = null;
								}
								else
								{
									toolTipItem = GetChainedItemForToolTip();
								}
								RestoreCancelInfo(false);
							}
						}
						if (type.StartsWith("T"))
						{
							settingPanel.TargetType = PipingCreateSettingPanel.DuctTargetType.DuctBranch;
							if (created)
							{
								CancelUpdateEntities();
								selectPoint.SelectByEnter = false;
								BackupCancelInfo();
								if (!SetEntity(tempItem))
								{
									CancelUpdateEntities();
									selectPoint.SelectByEnter = false;
									toolTipItem = null;
								}
								else
								{
									toolTipItem = GetChainedItemForToolTip();
								}
								RestoreCancelInfo(false);
							}
						}
					}
				}
				count++;
			}
			while (string.IsNullOrEmpty(changeShapeType) && count == 1);
			tempMode = false;

			// The same mode 2 saddle case as OnEnter, applied with ResetEntity; shapePath and
			// shapeType are put back afterwards because a preview must not change them.
			if (materialMode == 2 && !string.IsNullOrEmpty(changeShapeType))
			{
				if ((changeShapeType.StartsWith("T") && changeQuestion && !useSaddle && string.IsNullOrEmpty(shapePath))
					|| (changeShapeType == "B-90" && changeVertical))
				{
					string keepShapePath = shapePath;
					string keepShapeType = shapeType;
					if (changeVertical)
					{
						shapePath = PartsID.GetElRackFittingSpBranchFolderPartsID().FolderFullID;
						shapeType = "B";
					}
					bool saddle = useSaddle;
					useSaddle = true;
					ResetEntity();
					useSaddle = saddle;
					shapePath = keepShapePath;
					shapeType = keepShapeType;
				}
			}

			Invalidate();
			if (textRubberItem != null)
			{
				// Shows a stocked message found by its prefix, placed at the pointer's paper
				// position.
				textRubberItem.Text = Application.Message.Stock.FindStartsWith("高さが変わりました");
				textRubberItem.Point = tempItem.Viewport.PointToPaper(tempItem.Point);
			}
			UpdateToolTipText(tempItem, toolTipItem);
		}

		/// <summary>
		/// Accepts the point only when CheckLayerIDAndFloor returns 0. The floor check runs with an
		/// empty floor name when the connected entity checks its floor range, is a route, and the
		/// projected point lies on its first chained item.
		/// </summary>
		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			string floorName = settingPanel.BaseFloorName;
			Entity entity = FindEntity(connectID) as Entity;
			if (entity != null && entity.CheckFloorRange)
			{
				FacilityEntity facilityEntity = FindEntity(connectID) as FacilityEntity;
				if (facilityEntity.IsRoute() && facilityEntity.get_ChainedItem(1) != null)
				{
					Point projected = CorrectRouteProjectForDuct(facilityEntity.get_ChainedItem(1).Point, tempItem.Point, tempItem, connectID, 0, 0);
					Point onRoute = facilityEntity.get_ChainedItem(1).Project(projected);
					if (onRoute.IsNear(projected))
					{
						floorName = "";
					}
				}
			}
			return CheckLayerIDAndFloor(floorName) == 0;
		}

		public override void OnLeavePoint()
		{
			// When the pointer leaves, preview updates that were never flushed are dropped.
			CancelUpdateEntities();
		}
	}
}
