/*
 * Moves marker entities relative to a base point and a vector parsed from the command arguments,
 * either along an axis or freely. OnInitialize drops every selected entity that is not a marker
 * shape, checks the arguments, and builds an axis selector, a free vector selector and the options
 * panel. The panel's OnLineMode decides which selector OnStart and OnLineModeChanged attach. Each
 * hover cancels pending updates and sends one ModifyNearPointArg to every IModifyNearPoint entity
 * and then to each container that groups selected entities. A pick flushes those updates and ends
 * the command.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Common
{
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities;
	using ValleLia.Entities.Facility;
	using ValleLia.Math;
	using ValleLia.Tools;

	// 近点に寄せる
	public class ModifyNearPoint : Command
	{
		private SelectVectorOnAxis selectVectorOnAxis;
		private SelectVector selectVector;
		private SelectEntity selectEntity;
		private DbEntities entities;
		private string name;
		private Point basePoint;
		private Point vector;
		private ModifyNearPointPanel panel;

		public ModifyNearPoint()
		{
		}
	
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// IDs are collected first and removed after the loop, so the selection is not changed
			// while it is being enumerated.
			UInt32Collection removeIDs = new UInt32Collection();
			foreach (SelectedEntity selectedEntity in selectEntity.Items)
			{
				IMarker marker = selectedEntity.Entity as IMarker;

				if (marker == null || ! marker.IsMarkerShape)
				{
					// マーカー以外は削除
					removeIDs.Add(selectedEntity.Entity.ID);
				}
			}

			selectEntity.Remove(removeIDs);

			this.selectEntity = selectEntity;

			DbEntities entities = selectEntity.GetEntities();
			this.entities = entities;
			// Fails when no marker is left after filtering.
			if (entities.Count <= 0)
			{
				return false;
			}

			// Five items are required: index 1 must be the literal TrackerInfo, index 2 is stored
			// as name, index 3 is the base point, and index 4 is the existing vector. That vector
			// becomes OldVector and also defines the axis.
			if (args.Length < 5)
			{
				return false;
			}
			if (args[1] != "TrackerInfo")
			{
				return false;
			}
			this.name = args[2];
			Point basePoint = Point.Parse(args[3]);
			this.basePoint = basePoint;
			Point vector = Point.Parse(args[4]);
			this.vector = vector;

			this.selectVectorOnAxis = new SelectVectorOnAxis();

			this.selectVector = new SelectVector();

			ModifyNearPointPanel panel = new ModifyNearPointPanel();
			this.panel = panel;
			this.AddPanel(panel, 20);

			// Toggling the panel's line mode during the command swaps the active selector through
			// OnLineModeChanged.
			panel.OnLineModeChanged += new EventHandler(this.OnLineModeChanged);

			return true;
		}

		public override void OnStart()
		{
			this.OperationMessage = "変更先の位置を指定します";

			// The panel's OnLineMode decides which selector receives input: the axis selector on
			// the base point and vector, or the free selector from the base point.
			if (this.panel.OnLineMode)
			{
				this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
				this.SelectItem = this.selectVectorOnAxis;
			}
			else
			{
				this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);
				this.SelectItem = this.selectVector;
			}
		}

		public override void OnEnd()
		{
		}
		
		public override void OnEnter()
		{
		}
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
		}

		public override void OnBack()
		{
			this.ReSelectOnEnd = true;
			this.CommandEnd();
		}
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets a new panel set up from the command's panel through
			// InitContextPanel, not the command's panel itself.
			ModifyNearPointPanel panel = new ModifyNearPointPanel();
			panel.InitContextPanel(this.panel);
			contextForm.Panel = panel;
		}

		// 移動位置表示
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			// Each hover cancels the previous preview before it applies the new one.
			this.CancelUpdateEntities();
			
			this.ModifyVectorOnLine(this.entities, tempItem);
		}

		// 移動位置取り消し
		public override void OnLeaveVectorOnAxis()
		{
			// Leaving only cancels the preview and applies nothing.
			this.CancelUpdateEntities();
		}

		// 位置選択
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
		{
			// The item is not read: the pick commits whatever the last OnMoveVectorOnAxis preview
			// applied.
			this.FlushUpdateEntities();
			this.CommandEnd();
		}

		// 移動位置表示
		public override void OnMoveVector(SelectedVector tempItem)
		{
			this.CancelUpdateEntities();

			this.ModifyVectorPoint(this.entities, tempItem);
		}

		// 移動位置取り消し
		public override void OnLeaveVector()
		{
			this.CancelUpdateEntities();
		}

		// 位置選択
		public override void OnSelectVector(SelectedVector item)
		{
			this.FlushUpdateEntities();
			this.CommandEnd();
		}
		

		//---------------public-----------------------
		public override bool OnSelectingEntity(DbEntity entity)
		{
            // Same marker-shape test as in OnInitialize, applied to entities picked while the
            // command runs.
            IMarker marker = entity as IMarker;
            if(marker != null && marker.IsMarkerShape)
			{
				return base.OnSelectingEntity(entity);
			}
			
			// マーカー以外は未選択とする
			return false;
		}
		//--------------private-----------------------

		private void ModifyVectorOnLine(DbEntities entities, SelectedVectorOnAxis selectedItem)
		{
			// On-line mode sends the axis selector's single Value together with Point and
			// OldVector. Vector is left unset.
			ModifyNearPointArg args = new ModifyNearPointArg();
			args.Point = this.basePoint;
			args.OldVector = this.vector;
			args.ModifyOnLineMode = true;
			args.Value = selectedItem.Value;


			foreach (DbEntity entity in entities.Values)
			{
				IModifyNearPoint modifyMoveWithAuxiliary1 = entity as IModifyNearPoint;

				if (modifyMoveWithAuxiliary1 != null)
				{
					modifyMoveWithAuxiliary1.ModifyNearPoint(args);
				}
			}

			// Entities are grouped by container ID, and each container receives its own subset
			// with the same args. An ID that does not resolve to a Container is skipped.
			Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(entities);

			foreach (uint ID in containers.Keys)
			{
				Container container = this.FindEntity(ID) as Container;
				if (container != null)
				{
					container.ModifyNearPointContainer(containers[ID], args);
				}
			}
		}
		private void ModifyVectorPoint(DbEntities entities, SelectedVector selectedItem)
		{
			// Free mode sends the picked Vector instead of Value, with the same Point and
			// OldVector.
			ModifyNearPointArg args = new ModifyNearPointArg();
			args.Point = this.basePoint;
			args.ModifyOnLineMode = false;
			args.OldVector = this.vector;
			args.Vector = selectedItem.Vector;

			foreach (DbEntity entity in entities.Values)
			{
				IModifyNearPoint modifyMoveWithAuxiliary1 = entity as IModifyNearPoint;

				if (modifyMoveWithAuxiliary1 != null)
				{
					modifyMoveWithAuxiliary1.ModifyNearPoint(args);
				}
			}

			Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(entities);

			foreach (uint ID in containers.Keys)
			{
				Container container = this.FindEntity(ID) as Container;
				if (container != null)
				{
					container.ModifyNearPointContainer(containers[ID], args);
				}
			}
		}

		private void OnLineModeChanged(object sender, EventArgs e)
		{
			// Pending updates from the previous mode are cancelled before the other selector is
			// attached.
			this.CancelUpdateEntities();
		
			if (this.panel.OnLineMode)
			{
				this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
				this.SelectItem = this.selectVectorOnAxis;
			}
			else
			{
				this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint);
				this.SelectItem = this.selectVector;
			}
		}
	}
}
