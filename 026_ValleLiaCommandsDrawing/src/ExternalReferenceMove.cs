/*
 * Moves the base point of one external reference by a vector picked as two points. If OnInitialize
 * finds an external entity already selected, OnStart goes straight to point picking. Otherwise it
 * first asks for one entity and OnSelectChangedEntity then switches to point picking.
 * OnSelectChangedPoint reads the first pick as the base point and the second as the destination,
 * applies the move and ends the command. externalID is the state carried between these steps.
 */
using System;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Moves an external reference: an entity of the reference is picked (or was selected), then a
	/// base point and where it goes; the reference's base point moves by that vector.
	/// </summary>
	public class ExternalReferenceMove : Command
	{
		private SelectEntity selectEntity;
		private SelectPoint selectPoint;
		/// <summary>
		/// Zero means no reference has been chosen yet; OnStart relies on this to decide whether an
		/// entity must be picked first.
		/// </summary>
		private uint externalID;

		public ExternalReferenceMove()
		{
			EnabledSelectExternal = true;
		}

		/// <summary>Available while the drawing references another one that is loaded.</summary>
		public static void OnCommandStatus(Database database, string[] cmd, string[] args, CommandStatus status)
		{
			// Starts disabled and is enabled by the first item that is enabled and neither errored
			// nor skipped; a null database or check mode leaves it disabled.
			status.Enabled = false;
			if (database == null || database.CheckMode) {
				return;
			}
			foreach (ExternalReferenceSetting.Item item in database.ExternalReferenceSetting) {
				if (item.Enabled && !item.IsErrorOrSkipped) {
					status.Enabled = true;
					return;
				}
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			selectPoint = new SelectPoint();
			externalID = 0;
			// Only the first external item is used, so with several preselected the rest are
			// ignored.
			if (selectEntity.ExternalCount > 0) {
				externalID = selectEntity.ExternalItems[0].Entity.ExternalID;
			}
			return true;
		}

		public override void OnStart()
		{
			if (externalID == 0) {
				selectEntity.SetSingleSelect();
				SelectItem = selectEntity;
				OperationMessage = "移動する外部参照の要素を選択します";
			}
			else {
				StartPointSelect();
			}
		}

		private void StartPointSelect()
		{
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			SelectItem = selectPoint;
			OperationMessage = "移動の基準点を指定します";
		}

		public override void OnSelectChangedEntity()
		{
			// A pick that holds no external entity changes nothing, and the command keeps waiting
			// for an entity.
			if (selectEntity.ExternalCount > 0) {
				externalID = selectEntity.ExternalItems[0].Entity.ExternalID;
				StartPointSelect();
			}
		}

		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count >= 2) {
				// Example: base (10,0,0) and destination (15,5,0) give the vector (5,5,0), which
				// is added to the reference's current base point.
				Point vector = selectPoint[1].Point - selectPoint[0].Point;
				ExternalReferenceSetting.Item item = ExternalReferenceSetting.Find(externalID);
				// An unknown ID or a near-zero vector leaves the drawing untouched, but the
				// command still ends below.
				if (item != null && !vector.IsNear(new Point(0, 0, 0))) {
					item.BasePoint = item.BasePoint + vector;
					Database.SortExternalDrawEntitiesToViewports();
					SetUpdateDrawEntity();
					SetUpdateShadingEntity();
					SetRedrawLayout();
					SetDirty(false, true);
				}
				CommandEnd();
			}
			else if (selectPoint.Count == 1) {
				// The first pick becomes the anchor for the second, so the next point is taken
				// relative to it.
				selectPoint.SetBasePoint(selectPoint[0].Point);
				OperationMessage = "移動先の点を指定します";
			}
		}

		public override void OnEnter()
		{
			CommandEnd();
		}

		public override void OnBack()
		{
			// Going back with points already picked restarts point picking but keeps the chosen
			// reference; with no points it ends the command instead of returning to entity
			// selection.
			if (selectPoint != null && selectPoint.Count > 0) {
				StartPointSelect();
			}
			else {
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnEnd()
		{
			// selectPoint is null if the command ends before OnInitialize ran.
			if (selectPoint != null) {
				selectPoint.Clear();
			}
		}
	}
}
