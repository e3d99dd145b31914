/*
 * Previews and places parametric point entities at the points the user picks. OnInitialize builds
 * two panels of the same class, one with Type "Point" and one with Type "Shape". CreatePoint
 * copies their combo texts into the ParametricPoint* and Parametric* fields. OnMovePoint rebuilds
 * a preview through CreatePoint. A confirmed selection flushes that preview, then clears the
 * entity field and the selection so the next pick starts a new entity. OnBack undoes flushed work
 * while FlushCount is positive and otherwise ends the command.
 */
using System;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
	public class PartsParametricPointCreate : Command
	{
		PartsParametricPointCreatePanel panelPoint;
		PartsParametricPointCreatePanel panelShape;
		SelectPoint selectPoint;
		/// <summary>
		/// The pending entity that has not been flushed yet; null means no preview exists, and each
		/// cancel or flush path resets it.
		/// </summary>
		PartsParametricPoint entity;

		public PartsParametricPointCreate()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			AddLayerPanel(LayerPanelValueType.NORMAL, "図形");
			panelPoint = new PartsParametricPointCreatePanel();
			panelPoint.Text = "基準点";
			// Type becomes part of the panel's parameter keys, so the two panels store their combo
			// values separately.
			panelPoint.Type = "Point";
			AddPanel(panelPoint, 10);
			panelShape = new PartsParametricPointCreatePanel();
			panelShape.Text = "形状";
			panelShape.Type = "Shape";
			AddPanel(panelShape, 11);
			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.POINT;
			return true;
		}

		public override void OnStart()
		{
			OperationMessage = "パーツの基準点となる位置を指定します";
			SelectItem = selectPoint;
		}

		public override void OnEnd()
		{
			selectPoint.Clear();
		}

		public override void OnModeChanged()
		{
			selectPoint.Clear();
			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}

		public override void OnEnter()
		{
			CommandEnd();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter can only end the command while no point is held in the selection.
			status.Enabled = (selectPoint.Count == 0);
		}

		public override void OnBack()
		{
			entity = null;
			// Once any entity has been flushed, Back undoes instead of ending the command.
			if (FlushCount > 0)
			{
				Undo();
				entity = null;
			}
			else
			{
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			CreatePoint(tempItem);
			Invalidate();
		}

		public override void OnLeavePoint()
		{
			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}

		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count >= 1)
			{
				// The entity built during OnMovePoint is reused, so the picked point overwrites
				// the preview's values.
				CreatePoint(selectPoint[0]);

				// 実体のチェック
				if (CheckEntity())
				{
					// 持続
					FlushUpdateEntities();
				}
				else
				{
					// 破棄
					CancelUpdateEntities();
				}
				Invalidate();
				// Without this reset, the next CreatePoint would modify the entity that was just
				// flushed.
				entity = null;
				selectPoint.Clear();
			}
			else
			{
				if (entity != null)
				{
					CancelUpdateEntities();
					entity = null;
					Invalidate();
				}
			}
		}

		private void CreatePoint(SelectedPoint p)
		{
			if (entity == null)
			{
				// The entity is created once, then reused on every move until it is flushed or
				// cancelled.
				entity = (PartsParametricPoint)CreateEntity(typeof(PartsParametricPoint));
			}
			entity.SetCommonMode(p.Layout, p.Viewport, ModelMode.PLAN);
			entity.LayerID = GetLayerID() ;
			entity.BasePoint = p.Point;
			// The axes come from fixed Point values, not from the picked viewport.
			entity.ZVector = Point.ZVector;
			entity.XVector = Point.XVector;
			entity.YVector = Point.YVector;
			entity.ParametricPointX = panelPoint.ParametricX;
			entity.ParametricPointY = panelPoint.ParametricY;
			entity.ParametricPointZ = panelPoint.ParametricZ;
			entity.ParametricX = panelShape.ParametricX;
			entity.ParametricY = panelShape.ParametricY;
			entity.ParametricZ = panelShape.ParametricZ;
		}

		private bool CheckEntity()
		{
			// Only a null check; the entity was just assigned by CreatePoint.
			return entity != null ? true : false;
		}

	}
}
