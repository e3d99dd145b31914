/*
 * Removes envelope settings from architecture entities. If entities are already selected when the
 * command starts, they are cleared at once and the command ends. Otherwise a panel lets the user
 * pick either the whole drawing or chosen entities, and the start button or Enter performs the
 * clear. With a viewport, the manual envelope data for that viewport is removed, and the automatic
 * envelope target is removed only if the viewport has a common top plane. Whole-drawing mode
 * passes no viewport, so both are cleared in every view. One filter, IsEnabledSelectingEntity, is
 * shared by the command status, entity picking and the whole-drawing search.
 */
using System;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    public class EnvelopeClear : Command
    {
        private SelectEntity selectEntity;

        private EnvelopePanel panel;

        /// <summary>
        /// Accepts only architecture entities that allow automatic or manual envelope; any other
        /// type, or null, fails the cast and returns false.
        /// </summary>
        private static bool IsEnabledSelectingEntity(DbEntity entity)
        {
            ArchitectureEntity archEntity = entity as ArchitectureEntity;
            if (archEntity != null)
            {
                if (archEntity.CanAutoEnvelope || archEntity.CanManualEnvelope)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Enabled when nothing is selected, because the command will open its panel, or when at
        /// least one selected entity passes the filter. For example, two plain entities plus one
        /// envelope-capable wall enable it.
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
                    if (IsEnabledSelectingEntity(selectEntity[i].Entity))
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
			this.selectEntity = selectEntity;

            selectEntity.SelectMode = SelectEntity.SelectModeFlags.AlwaysFirst;

            // A non-empty selection sets ObjectStart, and no panel is created; OnStart then clears
            // and ends without user input.
            if (this.selectEntity.Count != 0)
            {
                this.ObjectStart = true;
            }
            else
            {
                panel = new EnvelopePanel(false);
                this.AddPanel(panel, 20);
                this.panel.StartButtonClick += this.OnStartButtonClick;
                this.panel.RadioChanged += this.OnSelectRadioChanged;
            }

            GC.KeepAlive(this);

            return true;
        }

        public override void OnStart()
        {
            if (this.ObjectStart)
            {
                this.ClearEnvelope(this.selectEntity.GetEntities(), this.CurrentViewport);
                this.FlushUpdateEntities();
                this.CommandEnd();
            }
            else
            {
                // In whole-drawing mode the current picks are dropped so that only the
                // drawing-wide clear applies.
                if (this.panel.IsAll)
                {
                    this.selectEntity.Clear();
                }

                this.SelectItem = this.selectEntity;
                this.SetOperationMessage();
            }
        }

		public override void OnEnd()
		{
		}

        public override void OnEnter()
        {
            this.OnStartButtonClick(this, null);
        }

        public override void OnEnterStatus(
            CommandStatus status)
        {
            if (this.panel.IsAll || (this.selectEntity.Count > 0))
            {
                status.Enabled= true;
            }
            else
            {
                status.Enabled= false;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Back undoes flushed clears one at a time; the command ends only when nothing has been
        /// flushed.
        /// </summary>
        public override void OnBack()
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

        public override void OnBackStatus(
            CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

		public override bool OnSelectingEntity(DbEntity entity)
		{
            bool result = EnvelopeClear.IsEnabledSelectingEntity(entity);
            GC.KeepAlive(this);
            return result;
		}

		/// <summary>
		/// Picking any entity switches the panel out of whole-drawing mode.
		/// </summary>
		public override void OnSelectChangedEntity()
		{
            if (this.selectEntity.Count > 0)
            {
                this.panel.IsAll = false;
            }
            this.UpdateButtonEnable();
		}

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        /// <summary>
        /// Entities that are not architecture entities are skipped. A null viewport means all views
        /// are cleared, as the else branch does.
        /// </summary>
        private void ClearEnvelope(DbEntities entities, ValleLia.Drawing.Viewport viewport)
        {
            foreach (DbEntity entity in entities.Values)
            {
                ArchitectureEntity archEntity = entity as ArchitectureEntity;
                if (archEntity != null)
                {
                    if (viewport != null)
                    {
                        if (viewport.CommonTopPlane)
                        {
                            archEntity.ClearAutoEnvelopeTarget();
                        }
                        archEntity.SetManualEnvelopeData(viewport.ID, null);
                    }
                    else
                    {
                        archEntity.ClearAutoEnvelopeTarget();
                        archEntity.ClearManualEnvelopeData();
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private void ClearEnvelope(DbEntities entities)
        {
            this.ClearEnvelope(entities, null);
        }

		private void SetOperationMessage()
		{
            if (this.SelectItem == this.selectEntity)
			{
                if (this.panel.IsAll)
                {
                    this.OperationMessage =
                        "Push [start]button, and remove envelope of structure of whole drawing";
                }
                else
				{
					this.OperationMessage =
						"Choose structure to remove envelope ,and push [start]button.  Remove hand-operated envelope in current view of element which was chosen, and, to remove automatic envelope in case of current view is floor plan,";
				}
			}
			this.UpdateButtonEnable();
		}

        /// <summary>
        /// The start button is usable in whole-drawing mode or when at least one entity is picked.
        /// </summary>
        private void UpdateButtonEnable()
        {
            if (this.panel.IsAll || (this.selectEntity.Count > 0))
            {
                this.panel.SetButtonEnable(true);
            }
            else
            {
                this.panel.SetButtonEnable(false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Choosing whole-drawing mode discards the current picks.
        /// </summary>
        private void OnSelectRadioChanged(
            object sender,
            EventArgs e)
        {
            if (this.panel.IsAll)
            {
                this.selectEntity.Clear();
            }
            this.SetOperationMessage();
        }

        private void OnEnvelopeRadioChanged(
            object sender,
            EventArgs e)
        {
            this.SetOperationMessage();
        }

		private void OnStartButtonClick(
			object sender,
			EventArgs e)
		{
            if (this.panel.IsAll)
            {
                // Gathers every entity in the drawing that passes the filter and clears it in all
                // views, with no viewport given.
                this.ClearEnvelope(FindEntities(EnvelopeEntity_Callback));
                FlushUpdateEntities();
                CommandEnd();
            }
            else if (this.selectEntity.Count == 0)
            {
                // Pressing start with nothing picked simply ends the command.
                this.CommandEnd();
            }
            else
            {
                // Clears only for the current viewport and flushes the change as one undo step.
                // The selection is then emptied so the user can pick another batch without leaving
                // the command.
                this.ClearEnvelope(this.selectEntity.GetEntities(), this.CurrentViewport);
                this.FlushUpdateEntities();
                this.selectEntity.Clear();
                this.UpdateButtonEnable();
            }
		}

        /// <summary>
        /// Filter used by FindEntities; it matches the interactive selection filter.
        /// </summary>
        private bool EnvelopeEntity_Callback(DbEntity entity)
        {
            bool result = EnvelopeClear.IsEnabledSelectingEntity(entity);
            GC.KeepAlive(this);
            return result;
        }
    }
}
