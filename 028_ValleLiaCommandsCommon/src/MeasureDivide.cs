/*
 * Splits a selected two-dimensional Measure into two by inserting a new Measure at a picked point,
 * or at points taken from picked entities. Work runs in two stages. First selectEntity picks the
 * base measure, then SelectItem switches to cmdSelectPoint or cmdSelectEntity, as the select panel
 * chooses, and each pick runs Divide. Divide projects the pick onto the
 * MeasurePoint0–MeasurePoint1 line: a pick inside the span moves the current measure's DragPoint1
 * to it, and a pick outside walks the NeighborMeasure0/1 links or appends a new piece through
 * AddLeft or AddRight. Links then tie the pieces, any sum measures and the picked entity together,
 * and the base class flushes or cancels the pending entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Drawing;
using Line = ValleLia.Math.Line;
using Measure = ValleLia.Entities.General.Measure;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
	public class MeasureDivide : CommandCommon
	{
		/// <summary>
		/// The length panel is handed to the select panel in OnInitialize, and the context form
		/// builds copies of both panels from these originals.
		/// </summary>
		private MeasureDividePanelLength panelLength = null;
		private MeasureDividePanelSelect panelSelect = null;
		/// <summary>
		/// The measure currently being split. Divide resets it to baseMeasureEntity, and the
		/// neighbor walk may move it onto an adjacent measure.
		/// </summary>
		private Measure measureEntity = null;
		private Measure baseMeasureEntity = null;
		/// <summary>
		/// Pending piece created by Divide; setting it to null makes the next Divide build a fresh
		/// copy of the base.
		/// </summary>
		private Measure newMeasureEntity = null;
		private SelectEntity selectEntity = null;
		private SelectPoint cmdSelectPoint = null;
		private SelectEntity cmdSelectEntity = null;
		/// <summary>
		/// FlushCount recorded when the base measure was chosen, so Enter and Back can tell whether
		/// any division has been flushed since then.
		/// </summary>
		private int lastFlushCount = 0;

		public MeasureDivide()
			: base()
		{
		}

		/// <summary>
		/// Enabled only when every selected entity is a Measure that is not a 3D type; an empty
		/// selection leaves the command enabled.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = true;
			for (int i = 0; i < selectEntity.Count; ++i)
			{
				Measure measure = selectEntity[i].Entity as Measure;
				if (measure == null || measure.Is3DType)
				{
					status.Enabled = false;
					break;
				}
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart is true when entities were already selected before the command began;
			// OnEnter and OnBack then end the command instead of returning to base selection.
			this.ObjectStart = selectEntity.Count > 0;
			this.selectEntity = selectEntity;
			panelLength = new MeasureDividePanelLength();
			panelSelect = new MeasureDividePanelSelect();
			panelSelect.SetLengthPanel(panelLength);

			base.AddPanel(panelSelect, 20);
			base.AddPanel(panelLength, 20);

			cmdSelectEntity = new SelectEntity();
			// Picking in the second stage turns module selection off and external selection on;
			// OnSelectingEntity further filters candidates through IsMeasureTargetEntity.
			cmdSelectEntity.EnabledSelectModule = false;
			cmdSelectEntity.EnabledSelectExternal = true;
			cmdSelectPoint = new SelectPoint();
			this.EnterByObjectStart = false;

			// Lets a mode switch on the panel swap the second-stage picker while the command runs;
			// see OnSelectModeChanged.
			panelSelect.SelectModeChanged += new EventHandler(OnSelectModeChanged);

			GC.KeepAlive(this);
			return true;
		}

		public override void OnStart()
		{
			base.SelectItem = selectEntity;
			SetOperationMessage();
			this.RubberColorInRubberEntities = true;
		}

		public override void OnEnd()
		{
		}

		public override void OnModeChanged()
		{
			// Clears all three pickers and cancels pending updates before ending, so no half-built
			// measure survives the mode change.
			selectEntity.Clear();
			cmdSelectPoint.Clear();
			cmdSelectEntity.Clear();
			CancelUpdateEntities();
			SetRedrawRubber();
			CommandEnd();
		}

		public override void OnEnter()
		{
			// In the picking stage without ObjectStart, Enter drops the pending piece and returns
			// to base selection so another measure can be divided; in the base stage it ends the
			// command.
			if (base.SelectItem != selectEntity)
			{
				if (this.ObjectStart)
				{
					CommandEnd();
				}
				else
				{
					CancelUpdateEntities();
					newMeasureEntity = null;
					selectEntity.Clear();
					base.SelectItem = selectEntity;
					SetOperationMessage();
				}
			}
			else
			{
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is disabled in the picking stage until a division has been flushed since the
			// base was chosen, i.e. while FlushCount still equals lastFlushCount.
			if (base.SelectItem != selectEntity && lastFlushCount == FlushCount)
				status.Enabled = false;
			else
				status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			// With a preselected start, Back undoes flushed divisions one by one and, once
			// FlushCount is zero, ends the command and asks for the selection to be restored.
			if (this.ObjectStart)
			{
				if (FlushCount > 0)
				{
					Undo();
				}
				else
				{
					this.ReSelectOnEnd = true;
					CommandEnd();
				}
			}
			else
			{
				// Otherwise it first undoes divisions made on the current base, then returns from
				// the picking stage to base selection, then undoes divisions made on earlier
				// bases, and ends only when nothing is left.
				if (FlushCount > lastFlushCount)
				{
					Undo();
					Invalidate();
				}
				else
				{
					if (base.SelectItem != selectEntity)
					{
						CancelUpdateEntities();
						newMeasureEntity = null;
						selectEntity.Clear();
						base.SelectItem = selectEntity;
						SetOperationMessage();
					}
					else if (FlushCount > 0)
					{
						Undo();
					}
					else
					{
						CommandEnd();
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
		/// Builds copies of the select and length panels initialised from the live ones and links
		/// the copies to each other the same way OnInitialize links the originals.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();
			MeasureDividePanelLength panelContextLength = null;
			MeasureDividePanelSelect panelContextSelect = new MeasureDividePanelSelect();

			panelContextSelect.InitContextPanel(panelSelect);

			contextPanel.AddControl(panelContextSelect);
			contextPanel.AddSeparator();
			panelContextLength = new MeasureDividePanelLength();

			panelContextLength.InitContextPanel(panelLength);

			contextPanel.AddControl(panelContextLength);

			panelContextSelect.SetLengthPanel(panelContextLength);

			contextForm.Panel = contextPanel;

			GC.KeepAlive(this);
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Base stage accepts only two-dimensional Measure entities, matching OnCommandStatus;
			// other stages accept everything except in entity-pick mode.
			if (base.SelectItem == selectEntity)
			{
				Measure measure = entity as Measure;
				bool ret = measure != null && !measure.Is3DType;
				GC.KeepAlive(this);
				return ret;
			}
			else if (base.SelectItem == cmdSelectEntity)
			{
				return IsMeasureTargetEntity(entity);
			}
			return true;
		}

		public override void OnSelectChangedEntity()
		{
			if (base.SelectItem == selectEntity)
			{
				if (selectEntity.Count > 0)
				{
					// Takes the first selected entity whose exact type is Measure, so subclasses
					// are skipped; if none qualifies, the command stays in the base stage.
					Measure measure = FindMeasureEntity(selectEntity);
					baseMeasureEntity = measure;
					this.measureEntity = measure;
					if (measure != null)
					{
						// The point picker snaps in model or layout space to match where the base
						// measure lives.
						if (measure.IsModel)
							cmdSelectPoint.SelectMode = SelectPoint.SelectModeFlags.Model;
						else
							cmdSelectPoint.SelectMode = SelectPoint.SelectModeFlags.Layout;
						if (panelSelect.SelectPoint)
							base.SelectItem = cmdSelectPoint;
						else
							base.SelectItem = cmdSelectEntity;
						SetOperationMessage();
						// The selection is cleared once the base is stored, and lastFlushCount
						// marks the undo baseline for this base.
						selectEntity.Clear();
						lastFlushCount = FlushCount;
					}
				}
			}
			else if (base.SelectItem == cmdSelectEntity)
			{
				if (cmdSelectEntity.TotalCount > 0)
				{
					// Each picked entity may give several candidate points; every one runs its own
					// Divide, with newMeasureEntity reset so each success creates a separate new
					// measure.
					CancelUpdateEntities();
					newMeasureEntity = null;
					bool done = false;
					foreach (SelectedEntity selectedEntity in cmdSelectEntity.GetTotalSelectedEntityList())
					{
						foreach (SelectedPoint selectedPoint in CreateSelectedPoints(selectedEntity))
						{
							// Center snap points are used only when IsSearchPointVertial accepts
							// them against the base measure's Vector; other center points are
							// skipped.
							if (selectedPoint.SearchPointType == SearchPointType.Center)
							{
								Point direction = baseMeasureEntity.Vector;
								if (!IsSearchPointVertial(direction, selectedPoint.SearchPointItem))
									continue;
							}
							if (Divide(selectedPoint, false))
							{
								// done becomes true after the first successful flush and is passed
								// to every later flush in the same pick; a failed Divide cancels
								// only its own pending entities.
								FlushUpdateEntities(done);
								done = true;
							}
							else
								CancelUpdateEntities();
							newMeasureEntity = null;
						}
					}
				}
				cmdSelectEntity.Clear();
			}
			GC.KeepAlive(this);
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Previews the division under the cursor only while no point has been committed.
			if (cmdSelectPoint.Count == 0)
				OnMovePointCreateTemp(tempItem);
		}

		public override void OnLeavePoint()
		{
			CancelUpdateEntities();
			SetRedrawRubber();
		}

		public override void OnSelectChangedPoint()
		{
			// Only the first selected point is used; the picker is cleared afterwards so the next
			// click starts a new division.
			if (cmdSelectPoint.Count >= 1)
			{
				CancelUpdateEntities();
				newMeasureEntity = null;
				if (Divide(cmdSelectPoint[0], false))
				{
					FlushUpdateEntities();
				}
				else
				{
					CancelUpdateEntities();
				}
				// With a manual length the preview is rebuilt at the same point right after
				// flushing, so the rubber shows the next division at once.
				if (panelLength.Manualed)
				{
					OnMovePointCreateTemp(cmdSelectPoint[0]);
				}

				cmdSelectPoint.Clear();
			}
			GC.KeepAlive(this);
		}

		private Measure FindMeasureEntity(SelectEntity selectEntity)
		{
			foreach (SelectedEntity selectedEntity in selectEntity.Items)
			{
				Measure measure = selectedEntity.Entity as Measure;
				if (measure != null && measure.GetType() == typeof(Measure))
				{
					GC.KeepAlive(this);
					return measure;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs Divide with noLink true, which places drag points but adds no links, then turns
		/// WHMode off on the new measure before the rubber is redrawn.
		/// </summary>
		private void OnMovePointCreateTemp(SelectedPoint point)
		{
			CancelUpdateEntities();
			newMeasureEntity = null;
			this.Divide(point, true);

			Measure newNeo = this.newMeasureEntity;
			if (newNeo != null)
				newNeo.WHMode = false;
			SetRedrawRubber();
		}

		private bool Divide(SelectedPoint point, bool noLink)
		{
			// Every call starts again from the base measure, even after an earlier pick walked
			// onto a neighbor.
			measureEntity = baseMeasureEntity;
			if (newMeasureEntity == null)
			{
				// The new piece is a copy of the base with its text offsets zeroed, its manual
				// flag cleared and its text emptied, so the text reflects the new span.
				newMeasureEntity = (Measure)CreateEntity(baseMeasureEntity);
				newMeasureEntity.TextDistanceX = 0;
				newMeasureEntity.TextDistanceY = 0;
				newMeasureEntity.Manualed = false;
				newMeasureEntity.TextString = "";
			}

			// ip is the pick's parameter along MeasurePoint0→MeasurePoint1. For example, with
			// points (0,0) and (10,0), a pick at (4,3) gives ip 0.4, and a pick at (-2,1) gives ip
			// -0.2, which goes to the left side.
			double ip = Line.GetProjectInterpolater(
					this.measureEntity.MeasurePoint0, this.measureEntity.MeasurePoint1, point.Point);
			Point ipPoint = Line.Lerp(
				this.measureEntity.MeasurePoint0, this.measureEntity.MeasurePoint1, ip);

			// A pick that lands on either existing end divides nothing and returns false.
			if (!ipPoint.IsNear(this.measureEntity.MeasurePoint0) &&
				!ipPoint.IsNear(this.measureEntity.MeasurePoint1))
			{
				bool neighborDivided = false;
				if (ip <= 0)
				{
					DbEntities exists = new DbEntities();
					bool error = false;
					// True means AddLeft appended a piece; false with error set means no split was
					// possible; false without error means a neighbor was split, and the linking
					// below then applies to that neighbor.
					if (DivideAboutLeftSide(point, noLink, exists, ref error))
						return true;
					if (error)
						return false;
					neighborDivided = true;
				}
				else if (ip >= 1)
				{
					DbEntities exists = new DbEntities();
					bool error = false;
					if (DivideAboutRightSide(point, noLink, exists, ref error))
						return true;
					if (error)
						return false;
					neighborDivided = true;
				}

				if (!neighborDivided)
				{
					Point measurePoint = point.Point;
					// Manual length counts from the nearer drag end: with DragPoint0 at x=0, a
					// length of 3 and ip 0.4, the split sits at x=3 if Vector runs along +x; with
					// ip 0.7 it is measured back from DragPoint1.
					if (panelLength.Manualed)
					{
						if (ip <= 0.5)
							measurePoint = this.measureEntity.DragPoint0 + 
								this.measureEntity.Vector * panelLength.Length;
						else
							measurePoint = this.measureEntity.DragPoint1 -
								this.measureEntity.Vector * panelLength.Length;
					}
					double gt = Line.GetProjectInterpolater(
						this.measureEntity.MeasurePoint0, this.measureEntity.MeasurePoint1, measurePoint);
					// The split must fall strictly inside the span; a manual length that reaches
					// or passes the far end gives false.
					if (gt > 0 && gt < 1)
					{
						this.measureEntity.FixDragLengthE = false;
						// The current measure now ends at the split, and the new piece starts
						// there with its start drag hidden, so the two share one visible drag at
						// the join.
						this.measureEntity.DragPoint1 = measurePoint;
						this.measureEntity.HideDrag1 = false;
						newMeasureEntity.FixDragLengthS = false;
						newMeasureEntity.DragPoint0 = measurePoint;
						newMeasureEntity.HideDrag0 = true;
					}
					else
					{
						GC.KeepAlive(this);
						return false;
					}
				}

				// Preview path: the geometry is set, but no links are created and WHMode is turned
				// off on the current measure.
				if (noLink)
				{
					measureEntity.WHMode = false;
					GC.KeepAlive(this);
					return true;
				}

				// The new piece takes over the old right end, so the DragPoint1 and
				// NeighborMeasure1 links move from the current measure to it.
				UpdateLink(measureEntity, newMeasureEntity, "DragPoint1");
				UpdateLink(measureEntity, newMeasureEntity, "NeighborMeasure1");
				// Runs before the neighbor links below are added, so the redirect loop sees only
				// links that existed before this split.
				UpdateLinkedEntity();

				// Both pieces are tied to the picked entity at the split, so the join follows that
				// entity later.
				if (IsAddLinkDragPoint(point))
				{
					measureEntity.AddLink_DragPoint1(point.Entity, point.PropertyName);
					newMeasureEntity.AddLink_DragPoint0(point.Entity, point.PropertyName);
				}
				
				// Chains the two pieces as neighbors: the old measure's right neighbor is the new
				// one, and each is linked to the other's adjoining measure point.
				measureEntity.AddLink_NeighborMeasure1(
					newMeasureEntity, "MeasurePoint0");
				newMeasureEntity.AddLink_NeighborMeasure0(
					measureEntity, "MeasurePoint1");
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 左側線分を分割します。変更した線分の左側に線分がある場合は再帰的に呼び出します。
		/// </summary>
		/// <param name="point">選択点</param>
		/// <param name="noLink">リンクを作らない場合はTrue</param>
		/// <param name="exists">処理済みの線分一覧</param>
		/// <param name="error">エラーが発生した場合はTrue</param>
		private bool DivideAboutLeftSide(SelectedPoint point, bool noLink, DbEntities exists, ref bool error)
		{
			LinkageItem leftMeasureItem = measureEntity.GetLinkageItem("NeighborMeasure0");
			// exists records neighbors already visited, so a cycle of neighbor links cannot loop
			// forever; a missing, revisited or mutually unlinked neighbor falls back to AddLeft on
			// the current measure.
			if (leftMeasureItem != null && !exists.Contains(leftMeasureItem.ID))
			{
				DbEntity leftMeasureEntity = FindEntity(leftMeasureItem.ID);
				Measure newLeftMeasure = (Measure)leftMeasureEntity;
				if (newLeftMeasure != null && measureEntity.IsNeighbor(newLeftMeasure))
				{
					if (newLeftMeasure.NeighborId0 == measureEntity.ID ||
						newLeftMeasure.NeighborId1 == measureEntity.ID)
					{
						exists.Add(leftMeasureEntity);
						// Walks onto the neighbor: any pending piece made from the previous
						// measure is cancelled and a fresh one is copied from the neighbor.
						measureEntity = newLeftMeasure;
						if (newMeasureEntity != null)
							CancelUpdateEntities();
						newMeasureEntity = (Measure)CreateEntity(measureEntity);
						newMeasureEntity.TextDistanceX = 0;
						newMeasureEntity.TextDistanceY = 0;
						newMeasureEntity.Manualed = false;
						newMeasureEntity.TextString = "";
						double ip = Line.GetProjectInterpolater(
								this.measureEntity.MeasurePoint0, this.measureEntity.MeasurePoint1, point.Point);
						Point ipPoint = Line.Lerp(
							this.measureEntity.MeasurePoint0, this.measureEntity.MeasurePoint1, ip);

						if (!ipPoint.IsNear(measureEntity.MeasurePoint0) &&
							!ipPoint.IsNear(measureEntity.MeasurePoint1))
						{
							// A pick still left of this neighbor keeps walking leftward; a pick
							// inside splits the neighbor like the inner case of Divide.
							if (ip <= 0)
								return DivideAboutLeftSide(point, noLink, exists, ref error);
							Point measurePoint = point.Point;
							if (panelLength.Manualed)
							{
								if (ip <= 0.5)
									measurePoint = measureEntity.DragPoint0 +
										measureEntity.Vector * panelLength.Length;
								else
									measurePoint = measureEntity.DragPoint1 -
										measureEntity.Vector * panelLength.Length;
							}
							double gt = Line.GetProjectInterpolater(
								measureEntity.MeasurePoint0, measureEntity.MeasurePoint1, measurePoint);
							if (gt > 0 && gt < 1)
							{
								measureEntity.FixDragLengthE = false;
								measureEntity.DragPoint1 = measurePoint;
								measureEntity.HideDrag1 = false;
								newMeasureEntity.FixDragLengthS = false;
								newMeasureEntity.DragPoint0 = measurePoint;
								newMeasureEntity.HideDrag0 = true;
								GC.KeepAlive(this);
								// Returns false with error unset to tell Divide that a neighbor
								// was split rather than appended to.
								return false;
							}
						}
						// Reached when the pick lands on a neighbor's end or the split point falls
						// outside it; Divide then gives up.
						error = true;
						GC.KeepAlive(this);
						return false;
					}
				}
				return AddLeft(point, noLink);
			}
			return this.AddLeft(point, noLink);
		}

		/// <summary>
		/// 右側線分を分割します。変更した線分の右側に線分がある場合は再帰的に呼び出します。
		/// </summary>
		/// <param name="point">選択点</param>
		/// <param name="noLink">リンクを作らない場合はTrue</param>
		/// <param name="exists">処理済みの線分一覧</param>
		/// <param name="error">エラーが発生した場合はTrue</param>
		private bool DivideAboutRightSide(SelectedPoint point, bool noLink, DbEntities exists, ref bool error)
		{
			// Mirror of DivideAboutLeftSide, following NeighborMeasure1 and appending with
			// AddRight when no neighbor takes the point.
			LinkageItem rightMeasureItem = measureEntity.GetLinkageItem("NeighborMeasure1");
			if (rightMeasureItem != null && !exists.Contains(rightMeasureItem.ID))
			{
				DbEntity rightMeasureEntity = FindEntity(rightMeasureItem.ID);
				Measure newRightMeasure = (Measure)rightMeasureEntity;
				if (newRightMeasure != null && measureEntity.IsNeighbor(newRightMeasure))
				{
					if (newRightMeasure.NeighborId0 == measureEntity.ID ||
						newRightMeasure.NeighborId1 == measureEntity.ID)
					{
						exists.Add(rightMeasureEntity);
						measureEntity = newRightMeasure;
						if (newMeasureEntity != null)
							CancelUpdateEntities();
						newMeasureEntity = (Measure)CreateEntity(newRightMeasure);
						newMeasureEntity.TextDistanceX = 0;
						newMeasureEntity.TextDistanceY = 0;
						newMeasureEntity.Manualed = false;
						newMeasureEntity.TextString = "";
						double ip = Line.GetProjectInterpolater(
								this.measureEntity.MeasurePoint0, this.measureEntity.MeasurePoint1, point.Point);
						Point ipPoint = Line.Lerp(
							this.measureEntity.MeasurePoint0, this.measureEntity.MeasurePoint1, ip);

						if (!ipPoint.IsNear(measureEntity.MeasurePoint0) &&
							!ipPoint.IsNear(measureEntity.MeasurePoint1))
						{
							// Keeps walking rightward while the pick is still beyond this
							// neighbor's MeasurePoint1.
							if (ip >= 1)
								return DivideAboutRightSide(point, noLink, exists, ref error);
							Point measurePoint = point.Point;
							if (panelLength.Manualed)
							{
								if (ip <= 0.5)
									measurePoint = measureEntity.DragPoint0 +
										measureEntity.Vector * panelLength.Length;
								else
									measurePoint = measureEntity.DragPoint1 -
										measureEntity.Vector * panelLength.Length;
							}
							double gt = Line.GetProjectInterpolater(
								measureEntity.MeasurePoint0, measureEntity.MeasurePoint1, measurePoint);
							if (gt > 0 && gt < 1)
							{
								measureEntity.FixDragLengthE = false;
								measureEntity.DragPoint1 = measurePoint;
								measureEntity.HideDrag1 = false;
								newMeasureEntity.FixDragLengthS = false;
								newMeasureEntity.DragPoint0 = measurePoint;
								newMeasureEntity.HideDrag0 = true;
								GC.KeepAlive(this);
								return false;
							}
						}
						error = true;
						GC.KeepAlive(this);
						return false;
					}
				}
				return AddRight(point, noLink);
			}
			return AddRight(point, noLink);
		}


		private bool AddLeft(SelectedPoint point, bool noLink)
		{
			Point measurePoint = point.Point;

			// With a manual length the outer end is placed that far before DragPoint0 along the
			// new piece's Vector; the picked point is kept when that piece has near-zero length,
			// since it gives no direction.
			if (panelLength.Manualed && 
				!ValleLia.Math.Calc.IsNearZero(newMeasureEntity.Length))
			{
				measurePoint = measureEntity.DragPoint0 -
					newMeasureEntity.Vector * panelLength.Length;
			}
			newMeasureEntity.FixDragLengthS = false;
			// The new piece ends where the current measure starts, takes over that end's
			// fixed-length and hidden state, and the current measure's start drag is hidden so
			// only one drag shows at the join.
			newMeasureEntity.FixDragLengthE = measureEntity.FixDragLengthS;
			newMeasureEntity.DragPoint0 = measurePoint;
			newMeasureEntity.DragPoint1 = measureEntity.DragPoint0;
			newMeasureEntity.HideDrag0 = false;
			newMeasureEntity.HideDrag1 = measureEntity.HideDrag0;
			measureEntity.HideDrag0 = true;

			List<uint> linkedList = measureEntity.GetLinkedList();
			List<Measure> sumMeasureEntites = new List<Measure>();
			List<bool> isLeftDirection = new List<bool>();

			if (linkedList != null)
			{
				foreach (uint id in linkedList)
				{
					DbEntity entity = FindEntity(id);
					if (entity != null && entity.GetType() == typeof(Measure))
					{
						Measure linkedMeasureEntity = (Measure)entity;

						// Collects linked sum measures and notes for each whether
						// ComponentsOfVector of its Vector against this measure is negative.
						if (linkedMeasureEntity.IsSumMeasure())
						{
							sumMeasureEntites.Add(linkedMeasureEntity);
							Point linkedMeasureVector = linkedMeasureEntity.Vector;
							Point measureVector = measureEntity.Vector;
							// A negative valvavan product means the overall dimension runs opposite, so
							// its opposite end must move.
							byte opposite = (measureVector.ComponentsOfVector(linkedMeasureVector) < 0)
								? byte.Parse("1") : byte.Parse("0");
							isLeftDirection.Add(opposite == 1);
						}
					}
				}
			}

			for (int n = 0; n < sumMeasureEntites.Count; ++n)
			{
				// A sum measure running the same way has its DragPoint0 moved out to the new end;
				// an opposite one has DragPoint1 moved, but only when more than one sum measure is
				// linked.
				if (!isLeftDirection[n])
				{
					string propName = "DragPoint0";
					sumMeasureEntites[n].DeleteLinkageItem(propName);
					sumMeasureEntites[n].DragPoint0 = measurePoint;
				}
				else if (sumMeasureEntites.Count > 1)
				{
					string propName = "DragPoint1";
					sumMeasureEntites[n].DeleteLinkageItem(propName);
					sumMeasureEntites[n].DragPoint1 = measurePoint;
				}
			}

			if (noLink)
			{
				GC.KeepAlive(this);
				return true;
			}

			// The new outer end is linked to the picked entity when IsAddLinkDragPoint allows it.
			if (IsAddLinkDragPoint(point))
				newMeasureEntity.AddLink_DragPoint0(point.Entity, point.PropertyName);

			measureEntity.AddLink_NeighborMeasure0(
				newMeasureEntity, "MeasurePoint1");
			newMeasureEntity.AddLink_NeighborMeasure1(
				measureEntity, "MeasurePoint0");
			
			// The new piece's inner end copies the current measure's DragPoint0 link, so both
			// sides of the join follow the same entity.
			LinkageItem measureDragPointLinkageItem =
				measureEntity.GetLinkageItem("DragPoint0");
			if (measureDragPointLinkageItem != null)
			{
				string propName = measureDragPointLinkageItem.Parameter1;
				DbEntity linkedEntity = FindEntity(measureDragPointLinkageItem.ID);
				newMeasureEntity.AddLink_DragPoint1(linkedEntity, propName);
			}

			// Relinks each moved sum-measure end to the new piece's MeasurePoint0, using the same
			// direction test and the same more-than-one condition as the move above.
			for (int n = 0; n < sumMeasureEntites.Count; ++n)
			{
				if (!isLeftDirection[n])
				{
					string propName = "MeasurePoint0";
					sumMeasureEntites[n].AddLink_DragPoint0(newMeasureEntity, propName);
				}
				else if (sumMeasureEntites.Count > 1)
				{
					string propName = "MeasurePoint0";
					sumMeasureEntites[n].AddLink_DragPoint1(newMeasureEntity, propName);
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		private bool AddRight(SelectedPoint point, bool noLink)
		{
			// Mirror of AddLeft for the right end: the new piece runs from the current DragPoint1
			// outwards, and sum measures are extended and relinked at the opposite ends.
			Point measurePoint = point.Point;

			if (panelLength.Manualed && 
				!ValleLia.Math.Calc.IsNearZero(newMeasureEntity.Length))
			{
				measurePoint = measureEntity.DragPoint1 +
					newMeasureEntity.Vector * panelLength.Length;
			}
			// Unlike AddLeft, the current measure's end drag is left visible here, and only the
			// new piece's start drag is hidden.
			newMeasureEntity.FixDragLengthE = false;
			newMeasureEntity.FixDragLengthS = measureEntity.FixDragLengthE;
			newMeasureEntity.DragPoint0 = measureEntity.DragPoint1;
			newMeasureEntity.DragPoint1 = measurePoint;
			newMeasureEntity.HideDrag0 = true;
			newMeasureEntity.HideDrag1 = false;

			List<uint> linkedList = measureEntity.GetLinkedList();
			List<Measure> sumMeasureEntites = new List<Measure>();
			List<bool> isLeftDirection = new List<bool>();

			if (linkedList != null)
			{
				foreach (uint id in linkedList)
				{
					DbEntity entity = FindEntity(id);
					if (entity != null && entity.GetType() == typeof(Measure))
					{
						Measure linkedMeasureEntity = (Measure)entity;

						if (linkedMeasureEntity.IsSumMeasure())
						{
							sumMeasureEntites.Add(linkedMeasureEntity);
							Point linkedMeasureVector = linkedMeasureEntity.Vector;
							Point measureVector = measureEntity.Vector;
							byte opposite = (measureVector.ComponentsOfVector(linkedMeasureVector) < 0)
								? byte.Parse("1") : byte.Parse("0");
							isLeftDirection.Add(opposite == 1);
						}
					}
				}
			}

			for (int n = 0; n < sumMeasureEntites.Count; ++n)
			{
				if (!isLeftDirection[n])
				{
					string propName = "DragPoint1";
					sumMeasureEntites[n].DeleteLinkageItem(propName);
					sumMeasureEntites[n].DragPoint1 = measurePoint;
				}
				else if (sumMeasureEntites.Count > 1)
				{
					string propName = "DragPoint0";
					sumMeasureEntites[n].DeleteLinkageItem(propName);
					sumMeasureEntites[n].DragPoint0 = measurePoint;
				}
			}

			if (noLink)
			{
				GC.KeepAlive(this);
				return true;
			}

			if (IsAddLinkDragPoint(point))
				newMeasureEntity.AddLink_DragPoint1(point.Entity, point.PropertyName);

			measureEntity.AddLink_NeighborMeasure1(
				newMeasureEntity, "MeasurePoint0");
			newMeasureEntity.AddLink_NeighborMeasure0(
				measureEntity, "MeasurePoint1");

			// The new piece's start copies the current measure's DragPoint1 link, so the join
			// stays attached to the same entity.
			LinkageItem measureDragPointLinkageItem =
				measureEntity.GetLinkageItem("DragPoint1");
			if (measureDragPointLinkageItem != null)
			{
				string propName = measureDragPointLinkageItem.Parameter1;
				DbEntity linkedEntity = FindEntity(measureDragPointLinkageItem.ID);
				newMeasureEntity.AddLink_DragPoint0(linkedEntity, propName);
			}

			for (int n = 0; n < sumMeasureEntites.Count; ++n)
			{
				if (!isLeftDirection[n])
				{
					string propName = "MeasurePoint1";
					sumMeasureEntites[n].AddLink_DragPoint1(newMeasureEntity, propName);
				}
				else if (sumMeasureEntites.Count > 1)
				{
					string propName = "MeasurePoint1";
					sumMeasureEntites[n].AddLink_DragPoint0(newMeasureEntity, propName);
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		private bool IsAddLinkDragPoint(SelectedPoint point)
		{
			if (point == null)
				return false;
			// A drag link to the picked entity needs that entity and its property name, the link
			// option turned on, and no manual length, since a manual length moves the point off
			// the picked one.
			byte ret =
				(point.Entity != null &&
				!panelLength.Manualed &&
				panelLength.IsLinkEntity &&
				!String.IsNullOrEmpty(point.PropertyName))
				? byte.Parse("1") : byte.Parse("0");
			GC.KeepAlive(this);
			return ret != 0;
		}

		private void UpdateLink(Measure oldMeasure, Measure newMeasure, String linkageName)
		{
			// Nothing moves when the old measure has no item under that name.
			LinkageItem item = oldMeasure.GetLinkageItem(linkageName);
			if (item == null)
			{
				GC.KeepAlive(this);
				return;
			}
			// Updates the linked entity in new measure instance.
			DbEntity entity = FindEntity(item.ID);
			// The item is deleted from the old measure and re-added on the new one under the same
			// name, with the same target entity and Parameter1.
			string address = item.Parameter1;
			oldMeasure.DeleteLinkageItem(linkageName);
			newMeasure.AddLinkageItem(linkageName, entity, address, null);
			GC.KeepAlive(this);
		}

		private void UpdateLinkedEntity(DbEntity entity, LinkageItem item)
		{
			// Updates entity linked with the old measure to link with the new measure.
			// The measure is cut into two by this editing.
			entity.DeleteLinkageItem(item.Name);
			// The item is replaced, not edited: it keeps its name and both parameters, but now
			// points at newMeasureEntity.
			entity.AddLinkageItem(item.Name, newMeasureEntity, item.Parameter1, item.Parameter2);
			GC.KeepAlive(this);
		}

		private void UpdateLinkedEntity()
		{
			// Scans each entity linked to the current measure and redirects items that target it
			// at a point for which PointNameToDragLineNoWithOnLine returns 1; missing entities and
			// null items are skipped.
			List<uint> linkedList = measureEntity.GetLinkedList();
			if (linkedList == null)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (uint lid in linkedList)
			{
				DbEntity linkedEntity = FindEntity(lid);
				if (linkedEntity == null)
					continue;

				List<LinkageItem> concernedItems = linkedEntity.GetLinkageItems();

				if (concernedItems == null)
					continue;

				for (int i = 0; i < concernedItems.Count; ++i)
				{
					LinkageItem linkageItem = concernedItems[i];
					if (linkageItem == null)
						continue;
					if (linkageItem.ID == measureEntity.ID &&
						measureEntity.PointNameToDragLineNoWithOnLine(linkageItem.Parameter1) == 1)
					{
						UpdateLinkedEntity(linkedEntity, linkageItem);
					}
				}
			}
		}

		private void SetOperationMessage()
		{
			// Shows one prompt during base selection and another while the division point or
			// entity is being picked.
			if (base.SelectItem == selectEntity)
				this.OperationMessage = "引出し線を追加する寸法線を指定します。";
			else
				this.OperationMessage = "引出し位置を指定します。";
		}

		private void OnSelectModeChanged(object sender, EventArgs e)
		{
			// Swaps between point and entity picking only in the second stage, so a panel change
			// during base selection does nothing until a base is chosen.
			if (base.SelectItem == cmdSelectPoint && !panelSelect.SelectPoint)
				base.SelectItem = cmdSelectEntity;
			else if (base.SelectItem == cmdSelectEntity && panelSelect.SelectPoint)
				base.SelectItem = cmdSelectPoint;
		}
	}
}
