/*
 * Interactive command that changes the gap at the connected end of a group of electric wires by
 * dragging along an axis. OnInitialize reads tracker info from args and finds the facility entity
 * that the tracked wire end links to. It then records in isStartEdgeDic each selected wire whose
 * start or end links to the same entity and parameter with an edge vector parallel in XY to the
 * tracked one. Each drag move cancels pending updates and rewrites those gaps through Modify, and
 * selecting a point on the axis flushes them and ends the command. Clicking the base tracker
 * switches to point selection, which moves the drag origin and then returns to the axis drag.
 */
using System;
using System.Collections.Generic;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	public class ModifyGapOfWire : ElectricCommand
	{
		private SelectEntity selectEntity;
		
		private ElectricWire trackerEntity;
		
		private FacilityEntity connectedEntity;
		
		private string connectedParameterName;
		
		/// <summary>
		/// Maps a wire ID to true when that wire's start is the end adjusted, and to false for its
		/// end; a wire that matches at neither end is absent and left untouched.
		/// </summary>
		private Dictionary<uint, bool> isStartEdgeDic;
		
		private Tracker baseChangeTracker;
		
		private SelectVectorOnAxis selectVectorOnAxis;
		
		private SelectPoint selectPoint;
		
		private Viewport viewport;
		
		private Point cmdBasePoint;
		
		private Point cmdBaseVector;
		
		override public bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			bool result;
			this.selectEntity = selectEntity;
			// Needs at least seven arguments: indexes 2 to 6 are the layout ID, viewport ID, which
			// end of the tracked wire, base point and base vector.
			if (args.Length <= 6)
			{
				result = false;
			}
			else if (args[1] != "TrackerInfo")
			{
				GC.KeepAlive(this);
				result = false;
			}
			else
			{
				selectPoint = new SelectPoint();
				uint layoutID = StringConvert.ToUInt32(args[2]);
				uint viewportID = StringConvert.ToUInt32(args[3]);
				bool isStart = StringConvert.ToBoolean(args[4]);
				cmdBasePoint = Point.Parse(args[5]);
				cmdBaseVector = Point.Parse(args[6]);
				Tracker tracker = baseChangeTracker = new Tracker();
				tracker.ClientColorNo = SystemColorNo.Color66;
				baseChangeTracker.CursorName = "MoveBasePoint";
				baseChangeTracker.ToolTipText = "Change a base point becoming the origin of movement.";
				baseChangeTracker.Clicked += this.BaseChangeTrackerClicked;
				AddTracker(baseChangeTracker);
				// A viewport ID of zero means no viewport; a nonzero ID that cannot be found fails
				// initialization.
				if (viewportID != 0)
				{
					Viewport viewport = base.Viewports[viewportID];
					this.viewport = viewport;
					if (viewport == null)
					{
						return false;
					}
				}
				else
				{
					this.viewport = null;
				}
				baseChangeTracker.LayoutID = layoutID;
				baseChangeTracker.Viewport = this.viewport;
				baseChangeTracker.Point = cmdBasePoint;
				if (selectEntity.TrackerParam != null && selectEntity.TrackerParam.Entity != null)
				{
					DbEntity entity = selectEntity.TrackerParam.Entity;
					if (typeof(ElectricWire).IsInstanceOfType(entity))
					{
						ElectricWire trackerEntity = this.trackerEntity = (ElectricWire)selectEntity.TrackerParam.Entity;
						LinkageItem item = trackerEntity.GetConnectLinkageItem(isStart);
						if (item != null)
						{
							connectedEntity = (FindEntity(item.ID) as FacilityEntity);
							connectedParameterName = item.Parameter1;
						}
						// Fails when the tracked end has no linkage or the linked ID does not
						// resolve to a FacilityEntity.
						if (connectedEntity == null)
						{
							result = false;
						}
						else
						{
							isStartEdgeDic = new Dictionary<uint, bool>();
							foreach (DbEntity dbEntity in selectEntity.GetEntities())
							{
								ElectricWire electricWire = dbEntity as ElectricWire;
								if (electricWire != null)
								{
									// The start is checked first. A wire linked to the same entity
									// and parameter at both ends is recorded only for its start,
									// and if that start edge is not parallel, its end is not
									// tried.
									LinkageItem connectLinkageItem = electricWire.GetConnectLinkageItem(true);
									if (connectLinkageItem != null && connectLinkageItem.ID == connectedEntity.ID && connectLinkageItem.Parameter1 == connectedParameterName)
									{
										Point p = trackerEntity.GetEdgeVector(isStart);
										Point edgeVector = electricWire.GetEdgeVector(true);
										if (edgeVector.IsParallelXY(p))
										{
											isStartEdgeDic[electricWire.ID] = true;
										}
									}
									else
									{
										LinkageItem connectLinkageItem2 = electricWire.GetConnectLinkageItem(false);
										if (connectLinkageItem2 != null && connectLinkageItem2.ID == connectedEntity.ID && connectLinkageItem2.Parameter1 == connectedParameterName)
										{
											Point p2 = trackerEntity.GetEdgeVector(isStart);
											Point edgeVector2 = electricWire.GetEdgeVector(false);
											if (edgeVector2.IsParallelXY(p2))
											{
												isStartEdgeDic[electricWire.ID] = false;
											}
										}
									}
								}
							}
							selectVectorOnAxis = new SelectVectorOnAxis();
							result = true;
						}
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		
		override public void OnStart()
		{
			SetSelectVectorItem();
		}
		
		override public void OnEnd()
		{
		}
		
		override public void OnEnter()
		{
		}
		
		override public void OnEnterStatus(CommandStatus status)
		{
			// Enter is disabled, so the command ends only by selecting on the axis or by backing
			// out.
			status.Enabled = false;
			GC.KeepAlive(this);
		}
		
		override public void OnBack()
		{
			// Backing out of base point selection returns to the drag; from the drag itself the
			// command ends with ReSelectOnEnd set.
			SelectPoint selectPoint = this.selectPoint;
			if (base.SelectItem == selectPoint)
			{
				SetSelectVectorItem();
			}
			else
			{
				ReSelectOnEnd = true;
				CommandEnd();
			}
		}
		
		override public void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		
		public ModifyGapOfWire()
		{
			EnabledUpdateAutoWiringHiddenLine = true;
			EnabledUpdateAutoWiringHiddenLineInEdit = true;
		}
		
		override public void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			// Pending updates from the previous move are cancelled before Modify recomputes the
			// gaps from this move's value.
			CancelUpdateEntities();
			Modify(tempItem);
			SetRedrawRubber();
		}
		
		override public void OnLeaveVectorOnAxis()
		{
			CancelUpdateEntities();
			SetRedrawRubber();
		}
		
		override public void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
		{
			// Commits the gaps last written by Modify.
			FlushUpdateEntities();
			CommandEnd();
		}
		
		override public void OnShownContextForm(ContextForm contextForm)
		{
		}
		
		override public void OnMovePoint(SelectedPoint tempItem)
		{
		}
		
		override public void OnLeavePoint()
		{
		}
		
		override public void OnSelectChangedPoint()
		{
			// Only the first picked point is used as the new drag origin. The base vector is kept,
			// and the selection is cleared before going back to the axis drag.
			if (selectPoint.Count > 0)
			{
				SelectedPoint selectedPoint = selectPoint[0];
				baseChangeTracker.LayoutID = selectedPoint.Layout.ID;
				baseChangeTracker.Viewport = (selectedPoint.Viewport as Viewport);
				baseChangeTracker.Point = selectedPoint.Point;
				cmdBasePoint = selectedPoint.Point;
				viewport = (selectedPoint.Viewport as Viewport);
				selectPoint.Clear();
				SetSelectVectorItem();
			}
		}
		
		private void SetSelectVectorItem()
		{
			OperationMessage = "Specify move point.";
			// The axis passes through cmdBasePoint along cmdBaseVector; the point can change
			// through base point selection, but the vector is set only in OnInitialize.
			selectVectorOnAxis.SetAxis(base.DrawingMode, cmdBasePoint, cmdBaseVector);
			SelectItem = selectVectorOnAxis;
			baseChangeTracker.Visible = true;
		}
		
		private void SetAutoGapToManualGap()
		{
			ConvertElectricWireAutoOffsetToManualGap(viewport, isStartEdgeDic);
		}
		
		private void Modify(SelectedVectorOnAxis selectedItem)
		{
			// Automatic offsets of the recorded wires are turned into manual gaps before those
			// gaps are read and changed.
			SetAutoGapToManualGap();
			foreach (uint iD in isStartEdgeDic.Keys)
			{
				ElectricWire electricWire = FindEntity(iD) as ElectricWire;
				if (electricWire != null)
				{
					if (isStartEdgeDic[iD])
					{
						Point p = default(Point);
						double startGap = electricWire.CalcManualGapS(viewport, ref p);
						double gapChange = selectedItem.Value;
						// The drag value is negated when Point.Valvavan of the base vector and the
						// vector returned for the wire is negative. It is then scaled by the
						// viewport's TransformScale when a viewport is set. Example: value 5,
						// negative result, scale 2 and start gap 10 give a new start gap of 0.
						if (Point.Valvavan(cmdBaseVector, p) < 0)
						{
							gapChange *= -1;
						}
						Viewport viewport1 = this.viewport;
						if (viewport1 != null)
						{
							gapChange = viewport1.TransformScale * gapChange;
						}
						electricWire.SetStartGap(0, gapChange + startGap);
					}
					else
					{
						// Same steps as the start branch, but using the end gap and SetEndGap.
						Point p2 = default(Point);
						double endGap = electricWire.CalcManualGapE(viewport, ref p2);
						double gapChange = selectedItem.Value;
						if (Point.Valvavan(cmdBaseVector, p2) < 0)
						{
							gapChange *= -1;
						}
						Viewport viewport2 = this.viewport;
						if (viewport2 != null)
						{
							gapChange = viewport2.TransformScale * gapChange;
						}
						electricWire.SetEndGap(0, gapChange + endGap);
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		private void BaseChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			// Discards the previewed gap changes and hides the tracker while a new base point is
			// picked; SetSelectVectorItem shows it again afterwards.
			CancelUpdateEntities();
			selectPoint.Clear();
			this.selectPoint.CursorName = "SelectPointMoveBasePoint";
			SelectItem = selectPoint;
			OperationMessage = "Specify base point becoming origin of movement.";
			baseChangeTracker.Visible = false;
		}
	}
}
