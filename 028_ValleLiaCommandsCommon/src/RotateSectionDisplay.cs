/*
 * Lets the user pick 2D entities whose type starts with "General." in the plan view, then a base
 * point and a placement point, and turns those entities toward the section direction at the
 * placement point. OnInitialize filters any preselected entities, and ObjectStart records whether
 * any were supplied; this decides whether the command ends after one placement or goes back to
 * entity selection. Enter moves from entity selection to point selection and captures the
 * entities. While one point is picked, each mouse move cancels pending updates and replays
 * RotateEntities, ReviseEntities, MoveEntities and SetViewPrivate against the cursor point, and
 * the second point flushes them. The panel supplies an extra angle and the viewport-private
 * option.
 */
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Common
{
	/// <summary>
	///  2D図形を断面方向に回転させるコマンド
	/// </summary>
	public class RotateSectionDisplay : Command
	{
		/// <summary>
		/// Entities captured from the selection when Enter advances to point picking; every
		/// transform method loops over this, so they rely on OnEnter having run first.
		/// </summary>
		DbEntities entities;
		SelectEntity selectEntity;
		SelectPoint selectPoint;
		bool selectAppendModeBak;
		/// <summary>
		/// Options panel; its Angle and IsViewPrivate are read on every preview.
		/// </summary>
		RotateSectionDisplayPanel panel;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RotateSectionDisplay()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.Single;
			// True when entities were preselected before the command started; this makes OnBack
			// and the second point end the command instead of looping.
			this.ObjectStart = this.selectEntity.Count > 0;
			if (SelectDrawingMode == DrawingMode.Plan)
			{
				// In plan mode the IDs of preselected entities rejected by OnSelectingEntity are
				// collected first and removed in one call after the loop, so the selection is not
				// changed while it is being indexed.
				var ls = new UInt32Collection();
				for (int i = 0; i < this.selectEntity.Count; i++)
				{
					if (!OnSelectingEntity(this.selectEntity[i].Entity))
						ls.Add(this.selectEntity[i].Entity.ID);
				}
				if (ls.Count > 0)
					this.selectEntity.Remove(ls);
			}
			else
			{
				this.selectEntity.Clear();
			}

			panel = new RotateSectionDisplayPanel();
			AddPanel(panel, 20);

			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Single;
			GC.KeepAlive(this);

			return true;
		}
		public override void OnStart()
		{
			OperationMessage = "断面方向に回転する2D図形を平面ビューから選択して、右クリックの「確定(Enter)」を選択します";
			SelectItem = selectEntity;
		}
		public override void OnEnd()
		{
			selectPoint.Clear();
			if (!ObjectStart)
				selectEntity.Clear();
			GC.KeepAlive(this);
		}
		public override void OnSelectChangedEntity()
		{
		}
		public override void OnEnter()
		{
			// Enter only advances when entities are chosen and the entity stage is active; with
			// nothing selected it ends the command, and during point selection it does nothing.
			if (selectEntity.Count > 0 && SelectItem == selectEntity)
			{
				entities = selectEntity.GetEntities();
				OperationMessage = "基準となる座標を指定します";
				SelectItem = selectPoint;
			}
			else if (selectEntity.Count == 0)
				CommandEnd();
		}
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is disabled only while points are being picked with entities held; during
			// entity selection, or with an empty selection, it stays enabled.
			status.Enabled = (SelectItem != selectEntity && selectEntity.Count != 0 ? false : true);
			GC.KeepAlive(this);
		}
		public override void OnBack()
		{
			// During point picking, a preselected run ends and reselects, otherwise Back returns
			// to entity selection; outside that stage it undoes a flushed placement if there is
			// one, and otherwise ends.
			if (SelectItem == selectPoint)
			{
				if (ObjectStart)
				{
					ReSelectOnEnd = true;
					CommandEnd();
				}
				else
				{
					selectPoint.Clear();
					SelectItem = selectEntity;
					OperationMessage = "断面方向に回転する2D図形を平面ビューから選択して、右クリックの「確定(Enter)」を選択します";
				}
			}
			else if (FlushCount > 0)
			{
				Undo();
			}
			else
				CommandEnd();
		}
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Pending updates from the previous mouse position are cancelled first; a new preview
			// is built only when exactly the base point is picked.
			this.CancelUpdateEntities();
			if (selectPoint.Count == 1)
			{
				// The rotations run before the move because they pivot around the base point. The
				// move vector is the cursor point minus the base point, so base (0,0,0) and cursor
				// (100,50,0) move the entities by (100,50,0).
				RotateEntities(selectPoint[0], tempItem);
				ReviseEntities(selectPoint[0], tempItem);
				MoveEntities(selectPoint[0], tempItem);
				SetViewPrivate(tempItem);
				this.SetRedrawRubber();
			}
		}

		public override void OnLeavePoint()
		{
			this.CancelUpdateEntities();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Only entity types whose name begins with "General." are accepted; the same prefix
			// test guards every transform loop.
			var ret = entity.EntityType.StartsWith("General.");
			GC.KeepAlive(this);
			return ret;
		}
		

		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count == 0)
			{
				OperationMessage = "基準となる座標を指定します";
			}
			else if (selectPoint.Count == 1)
			{
				OperationMessage = "断面ビューにマウスを移動し、配置する座標を指定します";
			}
			else if (selectPoint.Count == 2)
			{
				// The second point commits the previewed transform; a preselected run then ends,
				// otherwise both selections are cleared for another placement.
				FlushUpdateEntities();
				if (!ObjectStart)
				{
					selectPoint.Clear();
					selectEntity.Clear();
					OperationMessage = "断面方向に回転する2D図形を平面ビューから選択して、右クリックの「確定(Enter)」を選択します";
					SelectItem = selectEntity;
				}
				else
					CommandEnd();
			}
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets its own panel, seeded from the command's panel and linked back
			// to it.
			var contextPanel = new RotateSectionDisplayPanel();
			contextPanel.InitContextPanel(this.panel);
			contextForm.Panel = contextPanel;
			GC.KeepAlive(this);
		}

		
		public void MoveEntities(SelectedPoint sp1, SelectedPoint sp2)
		{
			//==> Move
			IMove mt;
			MoveArg ma;
			foreach (DbEntity ent in entities.Values)
			{
				if (ent.EntityType.StartsWith("General."))
				{
					ma = new MoveArg();
					Point np = sp2.Point - sp1.Point;
					ma.MoveVector = np;
					mt = ent as IMove;
					if (mt != null)
						mt.Move(ma);
				}
			}
			GC.KeepAlive(this);
		}
		public void RotateEntities(SelectedPoint basePoint, SelectedPoint tempPoint)
		{

			IRotate rt;
			RotateArg ma = new RotateArg();
			// Three rotations share the base point as center: first the ToPlane matrix of the base
			// point's normal and vector, then the FromPlane matrix of the cursor point's normal
			// and vector, then a turn about the cursor normal by the angle between the two
			// vectors.
			var rm = Matrix.ToPlane(basePoint.Normal, basePoint.Vector);
			ma.RotateMatrix = rm;
			ma.BasePoint = basePoint.Point;

			//回転させる図形の底面座標と法線ベクトルから行列を取得
			RotateArg ma2 = new RotateArg();
			var cs = Matrix.FromPlane(tempPoint.Normal, tempPoint.Vector);
			ma2.RotateMatrix = cs;
			ma2.BasePoint = basePoint.Point;

			//回転角度分だけ行列を作成し回転させる
			double angle = basePoint.Vector.Angle(tempPoint.Vector);
			// If that angle is a and the cursor vector lies to the left in XY, the third rotation
			// uses -a.
			if (basePoint.Vector.IsLeftVectorXY(tempPoint.Vector))
				angle *= -1;
			RotateArg ma3 = new RotateArg();
			var rm2 = Matrix.RotationV(tempPoint.Normal, angle);
			ma3.RotateMatrix = rm2;
			ma3.BasePoint = basePoint.Point;

			foreach (DbEntity ent in entities.Values)
			{
				if (ent.EntityType.StartsWith("General."))
				{
					rt = ent as IRotate;
					if (rt != null)
					{
						rt.Rotate(ma);
						rt.Rotate(ma2);
						rt.Rotate(ma3);
					}
				}
			}
			GC.KeepAlive(this);
		}
		public void ReviseEntities(SelectedPoint basePoint, SelectedPoint tempPoint)
		{
			//今までの回転を戻す
			var ma = new RotateArg();
			var nv = tempPoint.Normal;
			// The angle is measured in XY and negated when the cursor vector is to the right, the
			// opposite test from RotateEntities; the panel's Angle is added before the rotation
			// about the cursor normal is built.
			var angle = Point.AngleXY(basePoint.Vector, tempPoint.Vector);
			if (basePoint.Vector.IsRightVectorXY(tempPoint.Vector))
				angle *= -1;
			var rm = Matrix.RotationV(nv, this.panel.Angle + angle);
			ma.RotateMatrix = rm;
			ma.BasePoint = basePoint.Point;

			IRotate rt;
			foreach (DbEntity ent in entities.Values)
			{
				if (ent.EntityType.StartsWith("General."))
				{
					rt = ent as IRotate;
					if (rt != null)
						rt.Rotate(ma);
				}
			}
			GC.KeepAlive(this);
		}
		public void SetViewPrivate(SelectedPoint tempPoint)
		{
			CommonEntity ce;
			foreach (DbEntity ent in entities.Values)
			{
				if (ent.EntityType.StartsWith("General."))
				{
					ce = ent as CommonEntity;
					if (ce != null)
					{
						// Entities are tied to the cursor's viewport only when the panel asks for
						// it and the point lies in a viewport; otherwise the name is reset to
						// null, so clearing the option in a later preview undoes an earlier
						// assignment.
						if (tempPoint.Viewport != null && this.panel.IsViewPrivate)
							ce.ViewportName = tempPoint.Viewport.Name;
						else
							ce.ViewportName = null;
					}
				}
			}
			GC.KeepAlive(this);
		}
	}
}
