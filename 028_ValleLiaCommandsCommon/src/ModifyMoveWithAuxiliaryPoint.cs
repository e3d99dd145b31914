/*
 * Moves the selected entities by the offset between a picked point and a base point taken from the
 * command arguments. The move is previewed as the pointer moves and committed when a point is
 * picked. OnInitialize checks the selection and arguments, stores the name and base point, and
 * builds a point selector and the options panel. OnStart adds auxiliary points from the first
 * BlinkPartitionText in the selection to that selector. Each hover, leave or pick runs through
 * Modify, which builds one argument and hands it to every selected IModifyMoveWithAuxiliary
 * entity. The panel's IsCommonView flag, which the context panel edits, is read on every call.
 */
using System;

namespace ValleLia.Commands.Common
{
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities;
	using ValleLia.Entities.Facility;
	using ValleLia.Math;
	using ValleLia.Tools;

	// マーカーの移動
	public class ModifyMoveWithAuxiliaryPoint : Command
	{
		/// <summary>
		/// Options panel whose IsCommonView flag is copied into every move argument; the context
		/// panel gets this same instance.
		/// </summary>
		private ModifyMoveWithAuxiliaryPointPanel panel;
		private SelectEntity selectEntity;
		private SelectPoint selectPoint;
		private DbEntities entities;
		private string name;
		/// <summary>
		/// Origin of the move: every offset is the picked point minus this point.
		/// </summary>
		private Point basePoint;

		public ModifyMoveWithAuxiliaryPoint()
		{
			this.EnabledUpdateAutoEnvelope = true;
			this.EnabledUpdateAutoEnvelopeInEdit = true;
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;

			// The entities are captured once here, and every later preview and the final commit
			// reuse them.
			DbEntities entities = selectEntity.GetEntities();
			this.entities = entities;
			if (entities.Count <= 0)
			{
				return false;
			}

			// At least four items are required: index 1 must be the literal TrackerInfo, index 2
			// is the name passed in every move argument, and index 3 is the base point text. Index
			// 0 is not read.
			if (args.Length < 4)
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

			this.selectPoint = new SelectPoint();
			// Any drawing mode other than 2D gets 3D point selection.
			if (this.DrawingMode == DrawingMode.Mode2D)
			{
				this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Mode2D;
			}
			else
			{
				this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Mode3D;
			}
			this.selectPoint.SetBasePoint(basePoint);

			ModifyMoveWithAuxiliaryPointPanel panel = new ModifyMoveWithAuxiliaryPointPanel();
			this.panel = panel;
			this.AddPanel(panel, 20);

			return true;
		}

		public override void OnStart()
		{
			this.OperationMessage = "変更先の位置を指定します";
			this.SelectItem = this.selectPoint;

			// Only the first BlinkPartitionText in the selection supplies auxiliary points for the
			// current viewport. If none is selected, null is passed on.
			PointArray auxiliaryPoints = null;
			foreach(DbEntity entity in this.entities)
			{
				BlinkPartitionText partitionText = entity as BlinkPartitionText;
				if (partitionText != null)
				{
					auxiliaryPoints = partitionText.GetAuxiliaryPoint(this.CurrentViewport);
					break;
				}
			}
			this.selectPoint.AddAdditionalPoint(auxiliaryPoints);
		}

		public override void OnEnd()
		{
		}
		
		public override void OnEnter()
		{
		}
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is disabled, so the command ends only by picking a point or going back.
			status.Enabled = false;
		}

		public override void OnBack()
		{
			// The flag is set before CommandEnd so that it is already in place when the command
			// ends.
			this.ReSelectOnEnd = true;
			this.CommandEnd();
		}
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		// 移動位置表示
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			this.Modify(this.entities, tempItem);
		}

		// 移動位置取り消し
		public override void OnLeavePoint()
		{
			// A null point makes Modify send Point.Empty as the offset.
			this.Modify(this.entities, null);
		}

		// 位置選択
		public override void OnSelectChangedPoint()
		{
			// A selection change with no point picked does nothing.
			if (this.selectPoint.Count == 0)
			{
				return ;
			}

			DbEntities entities = this.entities;

			// Apply the picked point first, then flush, clear the selector and end, in that order.
			this.Modify(entities, this.selectPoint[0]);

			this.FlushUpdateEntities();
			
			this.selectPoint.Clear();
			
			this.CommandEnd();
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			ModifyMoveWithAuxiliaryPointContextPanel panel = new ModifyMoveWithAuxiliaryPointContextPanel(this.panel);
			contextForm.Panel = panel;
		}

		//-----------private-----------------------------

		private void Modify(DbEntities entities, SelectedPoint selectedPoint)
		{
			// Every call starts by cancelling pending updates, so each preview applies one offset
			// from the fixed base point and does not build on the one before.
			this.CancelUpdateEntities();

			ModifyMoveWithAuxiliaryArg args = new ModifyMoveWithAuxiliaryArg();
			args.Name = this.name;
			args.IsCommonView = this.panel.IsCommonView;

			if (selectedPoint != null)
			{
				Point offset = selectedPoint.Point - this.basePoint;
				args.MoveOffset = offset;
			}
			else
			{
				args.MoveOffset = Point.Empty;
			}

			// Entities that do not implement the interface are skipped.
			foreach (DbEntity entity in entities.Values)
			{
				IModifyMoveWithAuxiliary modifyMoveWithAuxiliary1 = entity as IModifyMoveWithAuxiliary;

				if (modifyMoveWithAuxiliary1 != null)
				{
					modifyMoveWithAuxiliary1.ModifyMoveWithAuxiliary(args);
				}
			}
		}

		private void OnRadioChanged(object sender, EventArgs e)
		{
			this.Modify(this.entities, null);
		}
	}


}
