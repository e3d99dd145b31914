/*
 * Adds lines to the per-viewport manual envelope data of selected architecture entities. The
 * command works in two phases: entities are chosen through selectEntity, then Enter switches to
 * selectPoint for point picking. Each pair of points adds one line to every selected entity, in
 * the viewport of the first point, and is flushed as an update. While one point is placed, moving
 * the cursor shows a temporary, unflushed preview. lastFlushCount marks where the point phase
 * began, so Back undoes only the lines added in that phase. ObjectStart, set when entities were
 * preselected, makes the command end instead of returning to entity selection.
 */
using System;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    public class EnvelopeManual : Command
    {
        private SelectEntity selectEntity;

        private SelectPoint selectPoint;

        /// <summary>
        /// Value of FlushCount when the point phase began; Back in that phase undoes only while
        /// FlushCount is above it.
        /// </summary>
        private int lastFlushCount;

        /// <summary>
        /// Enabled when the selection is empty, or when at least one selected entity allows manual
        /// envelope.
        /// </summary>
        public static void OnCommandStatus(
            SelectEntity selectEntity,
            CommandStatus status
            )
        {
            status.Enabled = false;

            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    ArchitectureEntity archEntity = selectEntity[i].Entity as ArchitectureEntity;
                    if (archEntity != null && archEntity.CanManualEnvelope)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        public override bool OnInitialize(
			string[] cmd, 
			string[] args, 
			SelectEntity selectEntity
			)
		{
            this.DrawHideItemsInRubber = false;

            // Preselected entities set ObjectStart and ask for the selection to be redrawn.
            if (selectEntity.Count > 0)
            {
                this.ObjectStart = true;
                this.SetRedrawSelect();
            }
            else
            {
                this.ObjectStart = false;
            }

			this.selectEntity = selectEntity;

            selectEntity.SelectMode = SelectEntity.SelectModeFlags.AlwaysFirst;

			// Created once and reused; it is cleared on start, on reset and after each completed
			// line.
			this.selectPoint = new SelectPoint();
			this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.AlwaysFirst;
			this.selectPoint.ShowNoReviseRubber = true;
			this.selectPoint.NotDrawSearchEntity = true;
			this.selectPoint.NotProjectRevise = true;
			this.selectPoint.Panel.Revise = false;

			GC.KeepAlive(this);

			return true;
		}

		public override void OnStart()
		{
			// Drops any unflushed preview before returning to entity selection.
			this.CancelUpdateEntities();
			this.selectPoint.Clear();
			this.SelectItem = this.selectEntity;
			this.SetOperationMessage();
		}

		public override void OnEnd()
		{
		}

		/// <summary>
		/// In the entity phase, Enter moves to point picking if something is selected, otherwise it
		/// ends the command. In the point phase, Enter acts only when no first point is pending.
		/// </summary>
		public override void OnEnter()
		{
            if (this.SelectItem == this.selectEntity)
            {
                if (this.selectEntity.Count > 0)
                {
                    this.lastFlushCount = this.FlushCount;
                    this.SelectItem = this.selectPoint;
                    this.SetOperationMessage();
                }
                else
                {
                    this.CommandEnd();
                }
            }
            else if (this.SelectItem == this.selectPoint)
            {
                if (this.selectPoint.Count == 0)
                {
                    if (this.ObjectStart)
                    {
                        this.CommandEnd();
                    }
                    else
                    {
                        this.selectEntity.Clear();
                        this.SelectItem = this.selectEntity;
                        this.SetOperationMessage();
                    }
                }
            }
		}

        /// <summary>
        /// Mirrors OnEnter: while a first point is pending, Enter is disabled.
        /// </summary>
        public override void OnEnterStatus(
            CommandStatus status)
        {
            status.Enabled = false;
            
            if(this.SelectItem == this.selectEntity)
            {
                status.Enabled = true;
			}
            else if (this.SelectItem == this.selectPoint)
            {
                if(this.selectPoint.Count == 0)
                {
                    status.Enabled = true;
                }
            }
            else if (this.SelectItem == null)
            {
				status.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
            if (this.SelectItem == this.selectEntity)
            {
                if (this.FlushCount > 0)
                {
                    this.Undo();
                }
                else
                {
                    this.CommandEnd();
                }
            }
            else if (this.SelectItem == this.selectPoint)
            {
                // Example: the phase begins at 3 and two lines are added, so FlushCount is 5. Back
                // then undoes at 5 and at 4, and at 3 it leaves the point phase.
                int backCount = this.lastFlushCount;
                if (this.FlushCount > backCount)
                {
                    this.Undo();
                }
                else if (!this.ObjectStart)
                {
                    this.SelectItem = this.selectEntity;
                    this.SetOperationMessage();
                }
                else
                {
                    // A preselected start ends the command here instead of going back to entity
                    // selection.
                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
            }
        }

        public override void OnBackStatus(
            CommandStatus status)
        {
            if (this.SelectItem == null)
            {
                status.Enabled = false;
            }
			else
			{
                status.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only architecture entities with CanManualEnvelope can be picked.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
		{
            ArchitectureEntity tmpEntity = entity as ArchitectureEntity;
            if(tmpEntity != null && tmpEntity.CanManualEnvelope)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
		}

		public override void OnSelectChangedEntity()
		{
		}

        /// <summary>
        /// With one point fixed, each cursor move first discards the previous preview, then applies
        /// a temporary line from that point to the cursor.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            if (this.selectPoint.Count == 1)
            {
                this.CancelUpdateEntities();
                this.SetManualEnvelope(this.selectPoint[0], tempItem);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The preview is dropped when the cursor leaves.
        /// </summary>
        public override void OnLeavePoint()
        {
            this.CancelUpdateEntities();
        }

        public override void OnSelectChangedPoint()
		{
			// The preview is cancelled first so that the finished line is not applied twice.
			this.CancelUpdateEntities();

            if (this.selectPoint.Count >= 2)
            {
				// The second point completes a line. It is applied and flushed as one undo step,
				// then the points and base point are reset for the next line.
				this.SetManualEnvelope(this.selectPoint[0], this.selectPoint[1]);
				this.FlushUpdateEntities();
				this.selectPoint.Clear();
                this.selectPoint.SetBasePoint();
            }
			else if (this.selectPoint.Count >= 1)
			{
				// A single point becomes the base point for drawing toward the second one.
				this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
			}
			else
			{
				this.selectPoint.SetBasePoint();
			}

			this.SetOperationMessage();
		}

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        /// <summary>
        /// The first point's viewport decides which viewport's data gets the line; with a null
        /// viewport nothing happens. Existing data is extended, and new data is created when none
        /// exists. Entities in the selection that are not architecture entities are skipped.
        /// </summary>
        private void SetManualEnvelope(SelectedPoint p1, SelectedPoint p2)
        {
            if (p1.Viewport != null)
            {
                for (int i = 0; i < this.selectEntity.Count; i++)
                {
                    if(this.selectEntity[i].Entity is ArchitectureEntity entity)
                    {
                        ValleLia.Drawing.EnvelopeData envelopeData = entity.GetManualEnvelopeData(p1.Viewport.ID);
                        if(envelopeData == null)
                        {
                            envelopeData = new ValleLia.Drawing.EnvelopeData();
                        }
                        envelopeData.AddLine(p1.Point,p2.Point);
                        entity.SetManualEnvelopeData(p1.Viewport.ID, envelopeData);
                    }
                }
                GC.KeepAlive(this);
            }
        }

		/// <summary>
		/// The message depends on the phase and on whether a first point has been placed.
		/// </summary>
		private void SetOperationMessage()
		{
            if (this.SelectItem == this.selectEntity)
			{
				this.OperationMessage =
                    "Choose structure to perform hand-operated envelope.";
            }
			else if (this.SelectItem == this.selectPoint)
			{
				if (this.selectPoint.Count == 0)
				{
					this.OperationMessage =
                        "Specify first point on line to make non-indication in element which was chosen.";
				}
				else
				{
					this.OperationMessage =
                        "Specify second point on line to make non-indication in element which was chosen.";
				}
			}
		}

        /// <summary>
        /// Drops the preview and the placed points, then returns to entity selection.
        /// </summary>
        private void OnRadioChanged(
			object sender,
			EventArgs e)
		{
			this.CancelUpdateEntities();
			this.selectPoint.Clear();
			this.SelectItem = this.selectEntity;
			this.SetOperationMessage();
		}
    }
}
