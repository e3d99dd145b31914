/*
 * Runs an interactive stretch in three stages tracked through SelectItem. First, two corner points
 * define a rectangular range. Next, the user may pick entities inside it to exclude. Last, two
 * points give the move vector. When the second corner arrives, the target entities are collected.
 * On the final point, one group is stretched through IStretch and the other is moved through IMove
 * by the same vector, and the changes are flushed. Mouse movement previews either the range
 * rectangle or the stretch, and each stretch ends back at the corner stage, so several can run
 * before the command ends.
 */
namespace ValleLia.Commands.Common
{
	using global::System;
	using global::System.Drawing;
	using ValleLia;
	using static ValleLia.Application;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Tools;
	using Point = ValleLia.Math.Point;

	public class Stretch : Reproduce
    {
		/// <summary>
		/// First stage: collects the two diagonal corners of the range.
		/// </summary>
		public SelectPoint selectPoint;
		/// <summary>
		/// Last stage: collects a source and a destination point, whose difference becomes the move
		/// vector.
		/// </summary>
		public SelectPoint moveSelectPoint;
		public ValleLia.Drawing.RubberOfPrimitive rubberItem;
		/// <summary>
		/// Dashed preview of the range, held by rubberItem and resized in OnMovePoint.
		/// </summary>
		public ValleLia.Primitives.Rectangle rubberRectangle;
		/// <summary>
		/// Holds the range, drawing surface and move vector shared by SetTargetEntities,
		/// SetStretchVector and StretchEntities.
		/// </summary>
		public StretchArg stretchArg;
		/// <summary>
		/// Filled by FindRangeEntities for the current range; StretchEntities stretches these.
		/// </summary>
		public DbEntities intersectsDbEntities;
		/// <summary>
		/// Filled by FindRangeEntities for the current range; StretchEntities moves these.
		/// </summary>
		public DbEntities containsDbEntities;
		/// <summary>
		/// Middle stage: entities the user picks to exclude.
		/// </summary>
		public SelectEntity selectEntity;
        /// <summary>
        /// IDs skipped by both stretching and moving. The list is recreated for each range and
        /// extended on each Enter in the exclusion stage.
        /// </summary>
        public UInt32Collection noneStretchEntityIDs;

        public Stretch()
        {
        }

		/// <summary>
		/// The command is available only when nothing is preselected, which matches OnInitialize
		/// refusing to start with a selection.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = true;
			if (selectEntity.Count > 0)
			{
				status.Enabled = false;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (selectEntity.Count > 0)
			{
				return false;
			}
            selectEntity.Clear();
            this.selectPoint = new SelectPoint();
            this.selectPoint.NotUseViewportReviseBaseAngle = true;
            this.selectPoint.ViewportReviseOnPaper = true;
			string pName = "Cmd.Common.Stretch.SelectPoint";
			this.selectPoint.Panel.SetParameterKey(pName, false, false, 10, 10, "X,Y");
            this.moveSelectPoint = new SelectPoint();
            this.moveSelectPoint.ShowNoReviseRubber = true;
            this.moveSelectPoint.NotUseViewportReviseBaseAngle = true;
            this.moveSelectPoint.ViewportReviseOnPaper = true;
			string angle = "90";
			pName = "Cmd.Common.Stretch.MoveSelectPoint";
			this.moveSelectPoint.Panel.SetParameterKey(pName, true, true, 10, 10, angle);
            this.selectEntity = new SelectEntity();
            this.rubberItem = new ValleLia.Drawing.RubberOfPrimitive();
			Color rubberColor = ValleLia.Application.SystemColors.Rubber;
			this.rubberItem.SetFixColor(rubberColor);
            this.rubberRectangle = new ValleLia.Primitives.Rectangle();
            this.rubberRectangle.PenColor = 7;
            this.rubberRectangle.PenWidth = 1;
            this.rubberRectangle.PenPattern = 4;
            // The rectangle lies in the XY plane with X as its direction, so Width and Height act
            // as X and Y extents.
            Point zVector = Point.ZVector;
            this.rubberRectangle.Shape.Normal = zVector;
            Point xVector = Point.XVector;
            this.rubberRectangle.Shape.Vector = xVector;
            this.rubberItem.Add(this.rubberRectangle);
			base.AddRubberItem(this.rubberItem);
            this.stretchArg = new StretchArg();
			return true;
		}

		public override void OnStart()
		{
			base.SelectItem = this.selectPoint;
			this.SetOperationMessage();
		}

		public override void OnEnd()
		{
			this.selectEntity.Clear();
            this.rubberItem.Clear();
		}

		public override void OnModeChanged()
		{
			// A mode change discards pending updates. In the corner stage it also clears the
			// picked corners and the range preview.
			base.CancelUpdateEntities();
			SelectPoint selectPoint = this.selectPoint;
			if (base.SelectItem == selectPoint)
			{
				selectPoint.Clear();
				this.selectPoint.SetBasePoint();
				this.rubberItem.Clear();
			}
		}

		public override void OnEnter()
		{
			// Enter with no corner picked ends the command. In the exclusion stage it records the
			// picked IDs as excluded and moves on to the move stage.
			if (base.SelectItem == this.selectPoint)
			{
				if (this.selectPoint.Count == 0)
				{
					base.CommandEnd();
				}
			}else if (base.SelectItem == this.selectEntity)
			{
					UInt32Collection ids = this.selectEntity.GetEntityIDs();
					this.noneStretchEntityIDs.AddRange(ids);
                    // Move points use viewport mode on paper and user mode otherwise, the same
                    // choice made for entity selection.
                    if (base.DrawingMode == DrawingMode.PAPER)
                    {
                        this.moveSelectPoint.SelectMode = SelectPoint.SelectModeFlags.VIEWPORT;
                    }
                    else
                    {
                        this.moveSelectPoint.SelectMode = SelectPoint.SelectModeFlags.USER;
                    }
                    this.selectEntity.Clear();
					base.SelectItem = this.moveSelectPoint;
					this.SetOperationMessage();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			SelectPoint selectPoint = this.selectPoint;
			// Enter is enabled with no corner picked and during the exclusion stage, and disabled
			// in the move stage.
			if (base.SelectItem == selectPoint)
			{
				if (selectPoint.Count == 0)
				{
					status.Enabled = true;
				}
			}
			else
			{
				SelectEntity selectEntity = this.selectEntity;
				if (base.SelectItem == selectEntity)
				{
					status.Enabled = true;
				}
				else
				{
					status.Enabled = false;
				}
			}
		}

		public override void OnBack()
		{
            var selectPoint = this.selectPoint;
			if (base.SelectItem == selectPoint)
			{
				if (selectPoint.Count == 0)
				{
					// Back with no corner picked undoes the last flushed stretch if there is one;
					// otherwise it ends the command.
					this.rubberItem.Visible = false;
					base.CancelUpdateEntities();
					if (base.FlushCount > 0)
					{
						base.Undo();
					}
					else
					{
						base.CommandEnd();
					}
				}
			}
			else
			{

				SelectEntity selectEntity = this.selectEntity;
				if (base.SelectItem == selectEntity)
				{
					// With nothing picked for exclusion, Back returns to the corner stage.
					if (selectEntity.Count == 0)
					{
						base.SelectItem = this.selectPoint;
						this.SetOperationMessage();
						this.selectPoint.Back();
					}
				}
				else
				{
					var moveSelectPoint = this.moveSelectPoint;
					if (base.SelectItem == moveSelectPoint)
					{
						if (moveSelectPoint.Count == 0)
						{
							// Back from an empty move stage returns to exclusion; IDs already
							// excluded stay in noneStretchEntityIDs.
							base.SelectItem = this.selectEntity;
							this.SetOperationMessage();
						}
					}
				}
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Pending updates from the previous preview are cancelled before a new preview is
			// drawn.
			base.CancelUpdateEntities();
			Point point2;
            Viewport viewport;
			Point point3;
			SelectPoint selectPoint = this.selectPoint;
			if (base.SelectItem == selectPoint)
			{
				if (selectPoint.Count == 1)
				{
					point3 = this.selectPoint[0].Point;
					point2 = tempItem.Point;
                    viewport = tempItem.Viewport;
                    // Inside a viewport, both corners are converted to paper coordinates so the
                    // rubber rectangle is drawn on paper.
                    if (viewport != null)
					{
						point3 = viewport.PointToPaper(point3);
						point2 = tempItem.Viewport.PointToPaper(point2);
					}
					// Corners (0,0) and (10,4) give center (5,2), width 10 and height 4.
					Point pointCenter = (point3 + point2) * 0.5;
					this.rubberRectangle.Shape.Center = pointCenter;
					this.rubberRectangle.Shape.Width = Math.Abs(point3.X - point2.X);
					this.rubberRectangle.Shape.Height = Math.Abs(point3.Y - point2.Y);
					this.rubberItem.LayoutID = tempItem.Layout.ID;
					this.rubberItem.Visible = true;
				}
			}
			else if (this.moveSelectPoint.Count == 1 && this.SetStretchVector(this.moveSelectPoint[0], tempItem))
			{
				// StopSetList is raised only while the preview stretch runs.
				base.InterferencePanel.StopSetList = true;
				this.StretchEntities();
				base.InterferencePanel.StopSetList = false;
			}
			base.Invalidate();
		}

		public override void OnSelectChangedPoint()
		{
			base.CancelUpdateEntities();
			SelectPoint selectPoint = this.selectPoint;
			if (base.SelectItem == selectPoint)
			{
				if (selectPoint.Count == 0)
				{
					this.rubberItem.Visible = false;
					this.selectPoint.SetBasePoint();
				}
				else if (this.selectPoint.Count == 1)
				{
				    ref readonly Point ptBase = ref this.selectPoint[0].Point;
					this.selectPoint.SetBasePoint(ptBase);
				}
				else if (this.selectPoint.Count >= 2)
				{
					SelectPoint selectPoint2 = this.selectPoint;
                    SelectPoint selectPoint3 = this.selectPoint;
					this.SetTargetEntities(selectPoint3[0], selectPoint2[1]);
                    if (base.DrawingMode == DrawingMode.PAPER)
                    {
                        this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.VIEWPORT;
                    }
                    else
                    {
                        this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.USER;
                    }
                    base.SelectItem = this.selectEntity;
					this.SetOperationMessage();
				}
			}
			else if (this.moveSelectPoint.Count == 0)
			{
				this.moveSelectPoint.SetBasePoint();
			}
			else if (this.moveSelectPoint.Count == 1)
			{
			    ref readonly ValleLia.Math.Point point2 = ref this.moveSelectPoint[0].Point;
				this.moveSelectPoint.SetBasePoint(point2);
			}
			else
			{
				SelectPoint selectPoints;
				if (this.moveSelectPoint.Count >= 2)
				{
					selectPoints = this.moveSelectPoint;
					SelectPoint selectPoint2 = this.moveSelectPoint;
					// The stretch is committed only for a nonzero vector. Either way both
					// selectors are reset and the command returns to the corner stage.
					bool canStretch = this.SetStretchVector(selectPoint2[0], selectPoints[1]);
					if (canStretch)
					{
						this.StretchEntities();
						base.FlushUpdateEntities();
					}
					this.moveSelectPoint.Clear();
					this.selectPoint.Clear();
					this.moveSelectPoint.SetBasePoint();
					this.selectPoint.SetBasePoint();
					base.SelectItem = this.selectPoint;
					this.SetOperationMessage();
					this.rubberItem.Visible = false;
				}
			}
		}

		/// <summary>
		/// Limits picking in the exclusion stage to range entities that are not already excluded.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity dbentity)
		{
			if (noneStretchEntityIDs.Contains(dbentity.ID))
			{
				return false;
			}
			if (this.intersectsDbEntities.Contains(dbentity.ID))
			{
				return true;
			}
			return this.containsDbEntities.Contains(dbentity.ID);
		}

		private void SetTargetEntities(SelectedPoint item1, SelectedPoint item2)
		{
			if (item1 != null && item2 != null)
			{
                // A fresh StretchArg per range drops the previous move vector.
                stretchArg = new StretchArg();
				this.stretchArg.InitArg();
                this.stretchArg.DrawingSurface = item2.Viewport;
				Point vector;
				Point point;
				Point vector2;
				Point pointCenter;
				Point normal;
				Point vector3;
				Point normal2;
				Point vector4;
				Point normal3;

				pointCenter = (item1.Point + item2.Point) * 0.5;
				this.stretchArg.SelectRange.Center = pointCenter;

                var viewport = item2.Viewport;
                if (null == viewport)
				{
					// Without a viewport the range is axis-aligned: corners (0,0) and (10,4) give
					// width 10 and height 4.
					this.stretchArg.SelectRange.Height = Math.Abs(item1.Point.Y - item2.Point.Y);
					this.stretchArg.SelectRange.Width = Math.Abs(item1.Point.X - item2.Point.X);
					vector4 = Point.XVector;
					this.stretchArg.SelectRange.Vector = vector4;
					normal3 = Point.ZVector;
					this.stretchArg.SelectRange.Normal = normal3;
				}
				else
				{
                    normal = viewport.YVector;
					// Inside a viewport, height and width are distances measured along the
					// viewport's Y and X directions, and the range takes the viewport's
					// orientation.
					this.stretchArg.SelectRange.Height = ValleLia.Math.Plane.GetDistance(item1.Point, normal, item2.Point);
					vector3 = item2.Viewport.Vector;
					this.stretchArg.SelectRange.Width = ValleLia.Math.Plane.GetDistance(item1.Point, vector3, item2.Point);
					normal2 = item2.Viewport.Vector;
					this.stretchArg.SelectRange.Vector = normal2;
					vector2 = item2.Viewport.Normal;
					this.stretchArg.SelectRange.Normal = vector2;
				}
                // Both sizes grow by 0.001 before the edges are read, so 10 by 4 becomes 10.001 by
                // 4.001.
                this.stretchArg.SelectRange.Height += 0.001;
                this.stretchArg.SelectRange.Width += 0.001;
				vector = this.stretchArg.SelectRange.get_Edge(0);
				point = this.stretchArg.SelectRange.get_Edge(2);
				this.intersectsDbEntities = new DbEntities();
				this.containsDbEntities = new DbEntities();
                // Exclusions are reset here, so they apply only to this range.
                this.noneStretchEntityIDs = new UInt32Collection();

                viewport = item2.Viewport;
                // The search runs in the layout when there is no viewport, and through the
                // viewport otherwise.
                if (viewport == null)
				{
					base.FindRangeEntities(item2.Layout, vector, point, ValleLia.Math.Rectangle.ContainsRes.ContainsNot, ref this.intersectsDbEntities, ref this.containsDbEntities);
				}
				else
				{
					base.FindRangeEntities(viewport, vector, point, ValleLia.Math.Rectangle.ContainsRes.ContainsNot, ref this.intersectsDbEntities, ref this.containsDbEntities);
				}
			}
		}

		private bool SetStretchVector(SelectedPoint item3, SelectedPoint item4)
		{
			if (item3 != null && item4 != null)
			{
				Point distance = new Point(0.0, 0.0, 0.0);
				// Points (1,1) then (4,5) give a vector of (3,4). A zero vector returns false, so
				// no stretch is applied.
				distance = item4.Point - item3.Point;
				if (distance.IsEmpty())
				{
					return false;
				}
				this.stretchArg.MoveVector = distance;
				return true;
			}
			return false;
		}

		private void StretchEntities()
		{
			// Excluded IDs are skipped in both passes. Entities without the needed interface are
			// left unchanged.
			var stretchEntity = this.intersectsDbEntities.Values.GetEnumerator();
			
            DbEntity en;
            while(stretchEntity.MoveNext())
            {
                en = stretchEntity.Current;
                if (this.noneStretchEntityIDs.Contains(en.ID))
                {
                    continue;
                }

                IStretch sr = en as IStretch;
                if (sr != null)
                {
                    sr.Stretch(this.stretchArg);
                }
            }

			var moveEntity = this.containsDbEntities.Values.GetEnumerator();
            while(moveEntity.MoveNext())
            {
                en = moveEntity.Current;
                if (this.noneStretchEntityIDs.Contains(en.ID))
                {
                    continue;
                }

                // Entities in the second group are translated by the same vector used for
                // stretching.
                MoveArg ma = new MoveArg();
                ma.MoveVector = this.stretchArg.MoveVector;
                IMove mv = en as IMove;
                if (mv != null)
                {
                    mv.Move(ma);
                }
            }
        }

		private void SetOperationMessage()
		{
			SelectPoint selectPoint = this.selectPoint;
			// The message follows the stage; the last branch covers the move stage.
			if (base.SelectItem == selectPoint)
			{
				base.OperationMessage = "ストレッチする矩形範囲の対角2点を指定します。";
			}
			else
			{
				SelectEntity selectEntity = this.selectEntity;
				if (base.SelectItem == selectEntity)
				{
					base.OperationMessage = "ストレッチさせない要素を選択し、右クリックの｢確定(Enter)｣を選択します。";
				}
				else
				{
					base.OperationMessage = "ストレッチの移動元と移動先の2点を指定します。";
				}
			}
		}
	}
}
