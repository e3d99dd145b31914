/*
 * Rotates the selected Measure entities interactively about an axis. OnInitialize reads args[3] to
 * args[5] as a base point, a normal and a vector for the angle selector, and places a tracker at
 * the base point. Moving the cursor previews the rotation, and picking an angle commits it and
 * ends the command. Clicking the tracker switches to picking a new center; after that, angle
 * selection resumes with the same normal and vector. Each preview first cancels the previous one,
 * so rotations do not add up.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
	public class MeasureAxisRotate : Command
	{
		private SelectEntity selectEntity;

		private SelectPoint selectPoint;

		private SelectAngleOnPlane selectAngle;

		private Tracker centerChangeTracker;

		private DbEntities entities;

		/// <summary>
		/// Needs a selection, at least six arguments and TrackerInfo as args[1]. The entity list is
		/// captured before the argument checks.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			ObjectStart = selectEntity.Count > 0;
			if (!ObjectStart)
			{
				return false;
			}
			this.selectEntity = selectEntity;
			entities = selectEntity.GetEntities();
			if (args.Length < 6)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!(args[1] == "TrackerInfo"))
			{
				GC.KeepAlive(this);
				return false;
			}
			selectAngle = new SelectAngleOnPlane();
			selectPoint = new SelectPoint();
			// On paper the new center can only be picked on the current layout; in other modes any
			// point can be picked.
			if (base.DrawingMode == DrawingMode.Paper)
			{
				selectPoint.SelectMode = SelectPoint.SelectModeFlags.CurrentLayout;
			}
			else
			{
				selectPoint.SelectMode = SelectPoint.SelectModeFlags.All;
			}
			Point point = Point.Parse(args[3]);
			Point point2 = Point.Parse(args[4]);
			Point point3 = Point.Parse(args[5]);
			selectAngle.SetPlane(base.DrawingMode, point, point2, point3, 0.0, SelectAngleOnPlane.AngleRangeMode.All);
			selectAngle.ViewportReviseOnPaper = true;
			centerChangeTracker = new Tracker();
			centerChangeTracker.ClientColorNo = SystemColorNo.MenuOutlineSelect;
			centerChangeTracker.CursorName = "MoveBasePoint";
			centerChangeTracker.ToolTipText = "回転の中心位置を変更します。";
			centerChangeTracker.Clicked += CenterChangeTrackerClicked;
			centerChangeTracker.LayoutID = base.CurrentLayoutID;
			centerChangeTracker.Viewport = base.CurrentViewport;
			centerChangeTracker.Point = point;
			AddTracker(centerChangeTracker);
			return true;
		}

		public override void OnStart()
		{
			base.SelectItem = selectAngle;
			UpdateOperationMessage();
		}

		public override void OnEnd()
		{
		}

		public override void OnEnter()
		{
		}

		/// <summary>
		/// Enter is disabled while the center is being picked and enabled during angle selection.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			if (base.SelectItem == selectPoint)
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
		/// Back from center picking drops the preview and returns to angle selection. Back from
		/// angle selection drops the preview and ends without committing.
		/// </summary>
		public override void OnBack()
		{
			if (base.SelectItem == selectPoint)
			{
				CancelUpdateEntities();
				base.SelectItem = selectAngle;
			}
			else if (base.SelectItem == selectAngle)
			{
				CancelUpdateEntities();
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
		}

		public override void OnLeavePoint()
		{
		}

		/// <summary>
		/// The picked point replaces only the base point; the normal and vector are read back and
		/// kept.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count > 0)
			{
				Point normal = selectAngle.Normal;
				Point vector = selectAngle.Vector;
				selectAngle.SetPlane(base.DrawingMode, selectPoint[0].Point, normal, vector, 0.0, SelectAngleOnPlane.AngleRangeMode.All);
				base.SelectItem = selectAngle;
				UpdateOperationMessage();
			}
		}

		public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
		{
			RotateEntities(entities, tempItem);
		}

		public override void OnLeaveAngleOnPlane()
		{
		}

		public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
		{
			RotateEntities(entities, item);
			FlushUpdateEntities();
			selectEntity.Clear();
			CommandEnd();
		}

		/// <summary>
		/// Returns false for any entity that is not a Measure.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (!(entity is Measure))
			{
				return false;
			}
			return true;
		}

		public override void OnSelectChangedEntity()
		{
		}

		/// <summary>
		/// Cancels any preview, hides the tracker and switches to picking a point.
		/// </summary>
		private void CenterChangeTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			CancelUpdateEntities();
			selectPoint.Clear();
			selectPoint.CursorName = "SelectPointMoveBasePoint";
			base.SelectItem = selectPoint;
			UpdateOperationMessage();
			centerChangeTracker.Visible = false;
		}

		/// <summary>
		/// Builds one rotation from the selector's base point, its normal and the chosen angle. It
		/// applies that rotation to each Measure in the list and refreshes the Measure's link
		/// points. Other entity types are skipped. A null angle leaves only the cancel in effect.
		/// </summary>
		private void RotateEntities(DbEntities entities, SelectedAngleOnPlane selectedAngle)
		{
			CancelUpdateEntities();
			if (selectedAngle == null)
			{
				return;
			}
			RotateArg rotateArg = new RotateArg();
			Point basePoint = selectAngle.BasePoint;
			rotateArg.BasePoint = basePoint;
			Matrix matrix = Matrix.RotationV(selectAngle.Normal, selectedAngle.Angle);
			rotateArg.RotateMatrix = matrix;
			IEnumerator enumerator = entities.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DbEntity dbEntity = (DbEntity)enumerator.Current;
					Measure measure = dbEntity as Measure;
					if (measure != null)
					{
						measure.Rotate(rotateArg);
						measure.UpdateLinkPoints();
					}
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			GC.KeepAlive(this);
		}

		private void UpdateOperationMessage()
		{
			if (base.SelectItem == selectAngle)
			{
				base.OperationMessage = "回転角を指定します。";
			}
			else if (base.SelectItem == selectPoint)
			{
				base.OperationMessage = "回転の中心位置を指定します";
			}
		}
	}
}
