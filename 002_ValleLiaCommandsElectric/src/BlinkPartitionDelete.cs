/*
 * Implements an interactive command that clears the blink partition parameter on facility
 * entities. When entities are preselected it processes them once on Enter and ends; otherwise it
 * labels each drawable facility entity with its partitions, lets the user pick entities, and on
 * Enter blanks the parameter, flushes the update and redraws the labels. Back undoes flushed edits
 * while any exist, else ends with reselection. rubberItems tracks the labels this command added,
 * so ClearRubber removes exactly those before each redraw and at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using PointF = System.Drawing.PointF;

namespace ValleLia.Commands.Electric
{
	public class BlinkPartitionDelete : Command
	{
		private SelectEntity selectEntity;

		private List<RubberOfText> rubberItems;

		/// <summary>
		/// With an empty selection the command is enabled so the user can pick interactively; with
		/// a selection it is enabled only if at least one entity has a blink partition.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count == 0)
			{
				status.Enabled = true;
				return;
			}
			int entityIndex = 0;
			if (0 < selectEntity.Count)
			{
				do
				{
					if (IsSelectableEntity(selectEntity[entityIndex].Entity))
					{
						status.Enabled = true;
						break;
					}
					entityIndex = checked(entityIndex + 1);
				}
				while (entityIndex < selectEntity.Count);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart records whether a selection existed at start; OnEnter uses it to end
			// after one pass instead of returning to picking.
			ObjectStart = selectEntity.Count > 0;
			EnterByObjectStart = false;
			this.selectEntity = selectEntity;
			rubberItems = new List<RubberOfText>();
			return true;
		}

		public override void OnStart()
		{
			base.OperationMessage = "Choose element to delete blinking section.";
			base.SelectItem = selectEntity;
			ShowRubber();
		}

		public override void OnEnd()
		{
			ClearRubber();
			selectEntity.Clear();
			GC.KeepAlive(this);
		}

		public override void OnModeChanged()
		{
			selectEntity.Clear();
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			if (selectEntity.Count > 0)
			{
				int entityIndex = 0;
				if (0 < selectEntity.Count)
				{
					do
					{
						DbEntity entity = selectEntity[entityIndex].Entity;
						if (IsSelectableEntity(entity))
						{
							// Entities without partitions in a mixed selection are skipped; an
							// empty string is the value written to each qualifying one.
							entity.SetParameter("BlinkPartition", "");
						}
						entityIndex = checked(entityIndex + 1);
					}
					while (entityIndex < selectEntity.Count);
				}
				// The edits are flushed before the selection is cleared, and FlushCount is what
				// OnBack checks to decide between undo and ending.
				FlushUpdateEntities();
				selectEntity.Clear();
				if (ObjectStart)
				{
					CommandEnd();
				}
				else
				{
					ShowRubber();
				}
			}
			else
			{
				CommandEnd();
			}
			GC.KeepAlive(this);
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			// While edits have been flushed, Back undoes and refreshes the labels; with none, it
			// ends the command and requests reselection.
			if (base.FlushCount > 0)
			{
				Undo();
				ShowRubber();
			}
			else
			{
				base.ReSelectOnEnd = true;
				CommandEnd();
			}
			GC.KeepAlive(this);
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			bool result = IsSelectableEntity(entity);
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool IsSelectableEntity(DbEntity entity)
		{
			if (!(entity is FacilityEntity facilityEntity))
			{
				return false;
			}
			// An entity qualifies only if it is a FacilityEntity with at least one blink
			// partition.
			return facilityEntity.GetBlinkPartitions().Length > 0;
		}

		private void ShowRubber()
		{
			ClearRubber();
			foreach (DbEntity current in FindEntities().Values)
			{
				if (IsSelectableEntity(current))
				{
					if (current is FacilityEntity facilityEntity)
					{
						if (facilityEntity.GetBlinkPartitions().Length > 0)
						{
							AddRubber(current);
						}
					}
				}
			}
			base.Invalidate();
		}

		private void AddRubber(DbEntity ent)
		{
			// No label is added without a current viewport and layout, since the point is
			// converted to paper coordinates and tagged with the layout ID.
			if (ent is FacilityEntity facilityEntity && base.CurrentViewport != null && base.CurrentLayout != null)
			{
				string[] blinkPartitions = facilityEntity.GetBlinkPartitions();
				if (blinkPartitions.Length == 0)
				{
					GC.KeepAlive(this);
					return;
				}
				if (!ent.IsDraw(base.CurrentViewport))
				{
					GC.KeepAlive(this);
					return;
				}
				RubberOfText rubberOfText = new RubberOfText();
				ValleLia.Math.Point value = base.GetBlinkPartitionRubberPoint(base.CurrentViewport, ent);
				// For example, partitions "A" and "B" show as "A,B", centered on the computed
				// point.
				rubberOfText.Text = string.Join(",", blinkPartitions);
				ValleLia.Math.Point point = base.CurrentViewport.PointToPaper(value);
				PointF value2 = (PointF)point;
				rubberOfText.Point = value2;
				rubberOfText.OffsetX = 0f;
				rubberOfText.OffsetY = 0f;
				rubberOfText.Alignment = StringAlignment.Center;
				rubberOfText.LayoutID = base.CurrentLayout.ID;
				base.AddRubberItem(rubberOfText);
				if (rubberItems == null)
				{
					rubberItems = new List<RubberOfText>();
				}
				rubberItems.Add(rubberOfText);
				GC.KeepAlive(this);
			}
		}

		private void ClearRubber()
		{
			List<RubberOfText> list = rubberItems;
			if (list != null)
			{
				using (List<RubberOfText>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						RubberOfText rubber = enumerator.Current;
						base.RemoveRubberItem(rubber);
					}
				}
				// Emptying the list after removal keeps the next ClearRubber from removing the
				// same items again.
				rubberItems.Clear();
				GC.KeepAlive(this);
			}
		}
	}
}
