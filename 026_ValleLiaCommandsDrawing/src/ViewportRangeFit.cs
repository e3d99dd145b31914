/*
 * Zooms one viewport entity, whose id comes in the second argument, so that a rectangle picked
 * with two points fills its range. OnInitialize looks up the viewport and creates the point
 * selector and the settings panel. OnStart installs the selector and a rubber-band rectangle, and
 * OnMovePoint redraws that rectangle from the first point to the cursor. When a second point
 * arrives, OnSelectChangedPoint computes a new scale, rounds it down if the panel asks for that,
 * moves the offset so the picked centre lands at the range centre, flushes and ends. OnBack undoes
 * a flushed change when there is one and otherwise ends the command.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Primitives.Rectangle;
using Viewport = ValleLia.Entities.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
    // ===========================================================================
    /// <summary>
    /// Class ViewportRangeFit
    /// </summary>
    // ===========================================================================
    public class ViewportRangeFit : Command
	{
		private Viewport viewport;

        // -------------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		// -------------------------------------------------------------------------
		public ViewportRangeFit()
		{
		}

        #region メソッド

        // -------------------------------------------------------------------------
        /// <summary>
        /// 範囲指定する。
        /// </summary>
        // -------------------------------------------------------------------------
        void SetRange(SelectedPoint p1, SelectedPoint p2)
		{
			// The rectangle is hidden while the second point is not over any viewport, because its
			// orientation comes from that viewport.
			if (p2.Viewport == null)
			{
				this.rubber.Visible = false;
				return;
			}

			this.rubber.Visible = true;

			// The sides are the distances between the two points measured along the viewport's Y
			// and X vectors, so the rectangle lies in the view plane.
			this.rectangle.Shape.Height = Plane.GetDistance(p1.Point, p2.Viewport.YVector, p2.Point);
			this.rectangle.Shape.Width = Plane.GetDistance(p1.Point, p2.Viewport.Vector, p2.Point);
			this.rectangle.Shape.Normal = p2.Viewport.Normal;
			this.rectangle.Shape.Vector = p2.Viewport.Vector;
			// The midpoint of the two picks is projected onto the plane through the origin with
			// the viewport normal, and the rectangle is centred there.
			this.rectangle.Shape.Center = Plane.Project(Point.Empty, p2.Viewport.Normal, (p1.Point + p2.Point) / 2);
		}
        #endregion

        #region ラバーバンド
        private SelectPoint selectPoint;
		private RubberOfPrimitive rubber;

		private Rectangle rectangle;
        #endregion

        #region コマンドパネル

        private ViewportRangeFitPanel panel;

        #endregion

        // -------------------------------------------------------------------------
        /// <summary>
        /// コマンドを初期化する。
        /// </summary>
        /// <returns></returns>
        // -------------------------------------------------------------------------
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			// Fails when args[1] is missing or converts to 0, and also when no entity with that id
			// is a Viewport.
			if (args.Length >= 2)
			{
                uint id = StringConvert.ToUInt32(args[1]);

                if (id != 0)
				{
					this.viewport = base.FindEntity(id) as Viewport;

                    if (this.viewport == null)
                    {
                        return false;
                    }

					this.selectPoint = new SelectPoint();

					this.selectPoint.SelectMode =
						  SelectPoint.SelectModeFlags.Move;

					this.panel = new ViewportRangeFitPanel();
					base.AddPanel(this.panel, 20);

					return true;
				}
			}

			return false;
		}

        // -------------------------------------------------------------------------
        /// <summary>
        /// コマンドが開始した。
        /// </summary>
        // -------------------------------------------------------------------------
        public override void OnStart()
		{
			base.SelectItem = this.selectPoint;

			this.selectPoint.Panel.AnglePitch = "X,Y";

			base.OperationMessage = "拡大する範囲を指定します";

			this.rubber = new RubberOfPrimitive();

			System.Drawing.Color c = Application.SystemColors.Rubber;

			this.rubber.SetFixColor(c);


			Rectangle r = new Rectangle();

			this.rectangle = r;

			this.rubber.Add(r);
			base.AddRubberItem(this.rubber);
		}

        // -------------------------------------------------------------------------
        /// <summary>
        /// コマンドが終了した。
        /// </summary>
        // -------------------------------------------------------------------------
        public override void OnEnd()
		{
			this.selectPoint.Clear();
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// マウスが移動した。
		/// </summary>
		// -------------------------------------------------------------------------
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// The rubber band needs a first point. Before one is picked it stays hidden.
			if (this.selectPoint.Count >= 1)
			{
				this.SetRange(selectPoint[0], tempItem);
				base.SetRedrawRubber();
			}
			else
			{
				this.rubber.Visible = false;
			}
		}

        /// <summary>
        /// Methode OnSelectChangedPoint。
        /// </summary>
        // -------------------------------------------------------------------------
		public override void OnSelectChangedPoint()
		{
			// 点が変化した場合

			if (this.selectPoint.Count >= 2)
			{
				// 点2つ以上ある。

				this.SetRange(this.selectPoint[0], this.selectPoint[1]);

				Rectangle rect = this.rectangle;

				// Runs when either side is positive. A zero side gives a local scale of 0 and
				// loses the comparison below, so a picked line still zooms. If both sides are
				// zero, the viewport is left unchanged and the command still ends.
				if ((rect.Shape.Width > 0) || (rect.Shape.Height > 0))
				{
					// sx and sy are the range size divided by the current scale. The larger ratio
					// is taken so that both sides fit. For example, with range 200x100, scale 2
					// and a rectangle 50x20: sx=100 and sy=50, the ratios are 0.5 and 0.4, and the
					// new scale is 2/0.5=4.
					double sx = this.viewport.Range.Width / this.viewport.Scale;
					double sy = this.viewport.Range.Height / this.viewport.Scale;

					double localScaleX = rect.Shape.Width / sx;
					double localScaleY = rect.Shape.Height / sy;

                    double localScale;

                    if (localScaleX > localScaleY)
                    {
                        localScale = localScaleX;
                    }
                    else
                    {
                        localScale = localScaleY;
                    }

                    double scaleGlobal = (this.viewport.Scale / localScale);

                    this.viewport.Scale = scaleGlobal;

                    double scaleGlobal1 = this.viewport.Scale;

                    if (this.panel.IsRound)
					{
                        bool found = false;

                        // The candidates 1/(10^i*j) grow from 1/600000 up to 1/1. The loop keeps
                        // the last one that does not exceed the scale. For example, 0.003 passes
                        // 1/500 and 1/400 and stops at 1/300, giving 1/400. A scale of 4 gives 1,
                        // and a scale below 1/600000 stays unrounded.
                        for (int i = 5; i >= 0 && !found; --i)
                        {
                            for (int j = 6; j >= 1; --j)
                            {
                                double scaleRoundUp = (1.0 / (System.Math.Pow(10.0, i) * j));

                                if (this.viewport.Scale < scaleRoundUp)
                                {
                                    found = true;
                                    break;
                                }

                                scaleGlobal1 = scaleRoundUp;
                            }
                        }
                    }

                    this.viewport.Scale = scaleGlobal1;

                    // start is the centre of the viewport range. end is the rectangle centre after
                    // the viewport's transform matrix.
                    double rangeX = viewport.RangeX + (viewport.RangeWidth * 0.5);
                    double rangeY = viewport.RangeY + (viewport.RangeHeight * 0.5);

                    Point start = new Point(rangeX, rangeY, 0);

                    Viewport vp = viewport;

                    Matrix matrix = base.Viewports[vp.ID].TransformMatrix;

                    Point end = rectangle.Shape.Center * matrix;

                    PointF point = new PointF();

                    // offset = start - scale*end, using the rounded scale, so the picked centre
                    // maps onto the range centre.
                    point.X = (float)(start.X - (viewport.Scale * end.X));

                    point.Y = (float)(start.Y - (viewport.Scale * end.Y));

                    point.Z = (float)(start.Z - (viewport.Scale * end.Z));

                    Point offset = point;

                    this.viewport.Offset = offset;

                    base.FlushUpdateEntities();
				}

				// The command ends once two points are in, whether or not the viewport changed.
				base.CommandEnd();
			}
			else if (this.selectPoint.Count == 1)
			{
				// With one point picked, it becomes the base point for the second pick.
				Point point = this.selectPoint[0].Point;

				this.selectPoint.SetBasePoint(point);
			}
			else
			{
				this.selectPoint.SetBasePoint();
			}
		}

		public override void OnEnter()
		{
			// Enter ends the command only before any point is picked. OnEnterStatus enables Enter
			// under the same condition.
			if (this.selectPoint.Count == 0)
			{
				base.CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			bool b = (this.selectPoint.Count == 0);

			status.Enabled = b;
		}

		public override void OnBack()
		{
			// If an update was flushed it is undone. Otherwise Back ends the command.
			if (base.FlushCount > 0)
			{
				base.Undo();
			}
			else
			{
				base.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}
	}
}
