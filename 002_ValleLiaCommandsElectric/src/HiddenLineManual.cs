/*
 * Lets the user add or remove manual hidden-line ranges on electric wires by dragging a rectangle
 * over them or by clearing the ranges already set. The main panel picks the mode (Create or
 * Release) and the scope panel picks whether edits are limited to one viewport. In Create mode,
 * the user selects wires, presses Enter to switch to picking two corner points, watches a
 * rubber-band rectangle preview, and the second point commits the range. In Release mode, each
 * selection change previews clearing the ranges, and Enter commits them. Previews call
 * CancelUpdateEntities before re-applying, and commits call FlushUpdateEntities.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Application;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Primitives.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 電線手動隠線マネージャ 機能を提供します。
    /// </summary>
    public class HiddenLineManual : ElectricCommand
    {
        /// <summary>
        /// The main panel holds the Create/Release mode and the mark type. The scope panel is built
        /// from it and says whether edits are limited to the current viewport.
        /// </summary>
        private HiddenLineManualPanel panel;
        private HiddenLineManualScopePanel scopePanel;
        //--- 実行開始したオブジェクトを削除する。を ONにするかどうか
        private bool executeDeleteOfObjectStart;
        //--- エンティティ
        private SelectEntity cmdSelectEntity;
        /// <summary>
        /// Receives the two rectangle corners in Create mode. SelectItem switches between this and
        /// cmdSelectEntity.
        /// </summary>
        private SelectPoint cmdSelectPoint;
        //--- ラバー
        private RubberOfPrimitive rubberItemOfRectangle;
        /// <summary>
        /// Reused for every preview. SetRubberRectangle rewrites its normal, vector, size and
        /// centre from the current pair of points.
        /// </summary>
        private Rectangle rubberRectangle;

        /// <summary>
        /// Enables the command when nothing is selected, or when the selection holds at least one
        /// ElectricWire. A selection made only of other entity types disables it.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;

            if (selectEntity.Count == 0)
            {
                status.Enabled = true;
            }
            else
            {
                foreach (DbEntity entity in selectEntity.GetEntities())
                {
                    if (typeof(ElectricWire).IsInstanceOfType(entity) == true)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
        }

        #region コンストラクタを行います。
        public HiddenLineManual()
            : base()
		{
		}
		#endregion

		#region OnInitialize 初期設定を行います。
        //--- 初期設定を行います。
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Records whether wires were selected before the command started. In that case one
            // commit, in OnEnter or OnSelectChangedPoint, ends the command.
            ObjectStart = (selectEntity.Count > 0) ? true : false;
            cmdSelectEntity = (SelectEntity)selectEntity;
            cmdSelectPoint = new SelectPoint();

            // With no mode argument the panel starts in None mode, and the user picks Create or
            // Release with its radio buttons.
            if (args.Length >= 2)
            {
                if (args[1] == "Create")
                {
                    panel = new HiddenLineManualPanel(HiddenLineManualPanel.ProcessTypes.Create);
                }
                else if (args[1] == "Release")
                {
                    panel = new HiddenLineManualPanel(HiddenLineManualPanel.ProcessTypes.Release);
                }
            }
            else
            {
                panel = new HiddenLineManualPanel(HiddenLineManualPanel.ProcessTypes.None);
            }

            // The scope panel is given the main panel, so both panels are linked to the same mode
            // state.
            scopePanel = new HiddenLineManualScopePanel(panel);

            this.AddPanel(panel, 20);
            this.AddPanel(scopePanel, 20);

            // Both handlers re-run OnSelectChangedEntity, so a change of mode or scope at once
            // refreshes the Release preview.
            panel.RadioChanged += new EventHandler(ProcessRadioChanged);
            scopePanel.ScopeChanged += new EventHandler(ScopeChanged);

            CreateRubber();

            return (true);
        }
        #endregion

		#region OnStart 開始を行います。
		/// <summary>
		/// Begins with wire selection, using whatever the caller had already selected.
		/// </summary>
		public override void OnStart()
		{
            SelectItem = cmdSelectEntity;

            this.SetOperationMessage();
		}
		#endregion

		#region OnEnter コマンドを入力を行います。
		public override void OnEnter()
		{
			// Enter with no wires selected ends the command, whatever the mode.
			if (cmdSelectEntity.Count == 0)
			{
				this.CommandEnd();
			}
            else
            {
                switch (panel.ProcessType)
                {
                    case HiddenLineManualPanel.ProcessTypes.Create:
                        // In Create mode, Enter moves from wire selection to corner picking. A
                        // second Enter while picking corners drops the wires and goes back to wire
                        // selection.
                        if (SelectItem == cmdSelectEntity)
                        {
                            SelectItem = cmdSelectPoint;
                        }
                        else
                        {
                            cmdSelectEntity.Clear();
                            SelectItem = cmdSelectEntity;
                        }

                        this.SetOperationMessage();
                        break;

                    case HiddenLineManualPanel.ProcessTypes.Release:
                        // With a pre-selection, the first Enter only arms the flag. Otherwise, and
                        // on later presses, the cleared ranges previewed by OnSelectChangedEntity
                        // are committed and the selection is reset.
                        if ((ObjectStart == true) && (executeDeleteOfObjectStart == false))
                        {
                            executeDeleteOfObjectStart = true;
                        }
                        else
                        {
                            this.FlushUpdateEntities();
                            cmdSelectEntity.Clear();
                            this.SetOperationMessage();
                            if (ObjectStart == true)
                            {
                                this.CommandEnd();
                            }
                        }

                        break;
                }
            }
		}
		#endregion

		#region OnEnterStatus コマンド入力が有効な状態かを返します。
		public override void OnEnterStatus(CommandStatus status)
		{
            if (panel.ProcessType == HiddenLineManualPanel.ProcessTypes.Create)
            {
                // Enter is disabled while exactly one corner has been picked, so a half-drawn
                // rectangle can't be left by Enter. OnEnter itself has no Create-mode check for
                // this.
                if (cmdSelectPoint.Count == 1)
                {
                    status.Enabled = false;
                }
				else
                {
					status.Enabled = true;
				}
			}
			else
            {
				status.Enabled = true;
			}

            GC.KeepAlive(this);
        }
		#endregion
		
		#region OnBack コマンドBackを行います。
		public override void OnBack()
		{
			// Undoes committed edits first. Only when none remain does Back step from corner
			// picking back to wire selection, or end the command.
			if (this.FlushCount > 0)
			{
				this.Undo();
			}
			else
			{
                if (ObjectStart == false)
                {
                    if (SelectItem == cmdSelectPoint)
                    {
						SelectItem = cmdSelectEntity;
						this.SetOperationMessage();
                    }
                    else
                    {
                        this.CommandEnd();
                    }
				}
				else
				{
					this.CommandEnd();
				}
			}
		}
		#endregion

		#region OnBackStatus コマンドBackの有効状態を判定します。
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}
		#endregion

        #region OnSelectingEntity エンティティの入力中を行います。
        /// <summary>
        /// Limits picking to ElectricWire entities. Every other type is refused while the user is
        /// selecting.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
			bool selected = false;
			
			if (typeof(ElectricWire).IsInstanceOfType(entity) == true)
			{
				selected = true;
			}
			
			return (selected);
		}
		#endregion
		
		#region OnSelectChangedEntity エンティティの入力変更を行います。
        public override void OnSelectChangedEntity()
        {
			// Drops the previous preview before rebuilding it, so changing the selection or scope
			// doesn't stack clear operations.
			this.CancelUpdateEntities();
            
			switch (panel.ProcessType)
			{
				case HiddenLineManualPanel.ProcessTypes.Release:
                    Viewport currentViewport;
                    // With the scope limited, only the active viewport's ranges are cleared.
                    // Otherwise null is passed as the viewport.
                    if (scopePanel.IsCurrentViewport == true)
                    {
                        currentViewport = this.CurrentViewport;
                    }
                    else
                    {
                        currentViewport = null;
                    }

					foreach (DbEntity entity in cmdSelectEntity.GetEntities())
					{
						if (typeof(ElectricWire).IsInstanceOfType(entity) == true)
						{
							((ElectricWire)entity).ClearManualHiddenLineRanges(currentViewport);
						}
					}
					
					break;
			}

            GC.KeepAlive(this);
        }
		#endregion

		#region OnMovePoint 座標点の移動を行います。
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Only previews once the first corner exists. The cursor position tempItem acts as the
			// second corner.
			if (cmdSelectPoint.Count == 1)
			{
				this.CancelUpdateEntities();
				
				if (this.SetRubberRectangle(cmdSelectPoint[0], tempItem, null) == true)
				{
					foreach (DbEntity entity in cmdSelectEntity.GetEntities())
					{
						if (typeof(ElectricWire).IsInstanceOfType(entity) == true)
						{
                            Viewport currentViewport;
							if (scopePanel.IsCurrentViewport == true)
                            {
								// In this preview the viewport comes from the cursor's position.
								// OnSelectChangedPoint uses the second picked point's viewport
								// instead.
								currentViewport = tempItem.Viewport;
							}
							else
							{
								currentViewport = null;
							}
							
                            Rectangle rectangle = rubberRectangle;
                            ((ElectricWire)entity).AddManualHiddenLineRange(currentViewport, rectangle.Shape, panel.MarkType);
						}
					}
				}
			}

            GC.KeepAlive(this);
        }
		#endregion

		#region OnLeavePoint 座標点の移動を終了します。
		public override void OnLeavePoint()
		{
			// When the cursor leaves, the preview edits and the rubber rectangle are both dropped.
			this.CancelUpdateEntities();
			this.SetRubberRectangle(null, null, null);
		}
		#endregion

		#region OnSelectChangedPoint 座標点の入力変更を行います。
		public override void OnSelectChangedPoint()
		{
		    this.CancelUpdateEntities();

		    // The second corner commits the edit. With fewer than two points only the rubber is
		    // hidden.
		    if (cmdSelectPoint.Count == 2)
		    {
		        StringCollection errors = new StringCollection();
                
		        // The errors collection is passed only here, so a view that isn't a plan view
		        // produces a message on commit but not during the mouse-move preview.
		        if (this.SetRubberRectangle(cmdSelectPoint[0], cmdSelectPoint[1], errors) == true)
		        {
		            foreach (DbEntity entity in cmdSelectEntity.GetEntities())
		            {
		                if (typeof(ElectricWire).IsInstanceOfType(entity) == true)
		                {
                            Viewport currentViewport;
                            if (scopePanel.IsCurrentViewport == true)
                            {
                                currentViewport = cmdSelectPoint[1].Viewport;
                            }
                            else
                            {
                                currentViewport = null;
                            }

		                    (entity as ElectricWire).AddManualHiddenLineRange(currentViewport, rubberRectangle.Shape, panel.MarkType); 
                        } 
                    }

		            this.FlushUpdateEntities();
		        }
                else
                {
                    foreach (string error in errors)
                    {
                        ValleLia.Application.Message.Error(error);
                    }
                    // On failure each message is shown, then any pending preview edits are
                    // discarded instead of flushed.
                    this.CancelUpdateEntities();
                }

		        // Whether or not the edit succeeded, the points and wires are cleared and the
		        // command returns to wire selection. A pre-selected start then ends the command.
		        cmdSelectPoint.Clear();
		        this.SetRubberRectangle(null, null, null);

		        cmdSelectEntity.Clear();
		        SelectItem = cmdSelectEntity;
		        this.SetOperationMessage();
		    
                if (ObjectStart == true)
		        {
		            this.CommandEnd();
                }
            }
            else
            {
                this.SetRubberRectangle(null, null, null);
            }
        }
        #endregion
        
        #region OnShownContextForm エンティティ情報ウィンドウの表示を行います。
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets new panels filled from the live ones by InitContextPanel, with
            // the scope copy attached to the main copy.
            HiddenLineManualPanel clonePanel = new HiddenLineManualPanel(HiddenLineManualPanel.ProcessTypes.None);
            clonePanel.InitContextPanel(panel);

            HiddenLineManualScopePanel cloneScopePanel = new HiddenLineManualScopePanel(clonePanel);
            cloneScopePanel.InitContextPanel(scopePanel);
           
            ContextPanel contextPanel = new ContextPanel();

            contextPanel.AddControl(clonePanel);
            contextPanel.AddSeparator();
            contextPanel.AddControl(cloneScopePanel);

            contextForm.Panel = contextPanel;

            GC.KeepAlive(this);
        }
        #endregion
        
        
        //--- パネルのラジオボタンの変更による処理を行います。
        private void ProcessRadioChanged(object sender, EventArgs e)
		{
			// A mode change always restarts at wire selection with no corners, then re-runs the
			// Release preview for the current wires.
			SelectItem = cmdSelectEntity;
			cmdSelectPoint.Clear();
			
			this.OnSelectChangedEntity();
            this.SetOperationMessage();
			Invalidate();
			
            if ((ObjectStart == true) && (executeDeleteOfObjectStart == false))
            {
                executeDeleteOfObjectStart = true;
            }
        }
		//--- パネルの隠線スコープ変更による処理を行います。
        private void ScopeChanged(object sender, EventArgs e)
		{
			this.OnSelectChangedEntity();
            GC.KeepAlive(this);
        }
		//--- ラバーの四角形を設定します。
		private bool SetRubberRectangle(SelectedPoint p1, SelectedPoint p2, StringCollection errors)
		{
			bool visible = false;
			
			if ((p1 != null) && (p2 != null))
			{
				if (p1.Viewport != null)
				{
					Viewport viewport = p2.Viewport;
					if (viewport != null)
					{
					    Matrix matrix = viewport.TransformMatrix;
						Point zV = Point.ZVector * matrix;
					    // The rectangle is built only when the viewport's transformed Z axis
					    // passes IsNearXY with a non-negative Z. Any other view adds a message to
					    // errors, when errors is given.
					    if ((zV.IsNearXY() == true) && (zV.Z >= 0))
						{
							rubberItemOfRectangle.Visible = true;
							rubberItemOfRectangle.ViewportName = p2.Viewport.Name;
							rubberRectangle.Shape.Normal = p2.Normal;
							rubberRectangle.Shape.Vector = p2.Vector;

						    Rectangle rectangle = rubberRectangle;
						    // Both corners are mapped into the rectangle's own plane, so width and
						    // height are the plane-space differences. For example, X values of 5
						    // and 2 give a width of 3 in either order, because of Abs.
						    Matrix matrix1 = ValleLia.Math.Matrix.ToPlane(rectangle.Shape.Normal, rectangle.Shape.Vector);
						    Point vp2 = p1.Point * matrix1;
						    Point vp1 = p2.Point * matrix1;
						    rubberRectangle.Shape.Width = System.Math.Abs(vp2.X - vp1.X);
						    rubberRectangle.Shape.Height = System.Math.Abs(vp2.Y - vp1.Y);

							// When points aren't revised on paper, both corners are first
							// projected with the viewport's base-plane normal and then averaged.
							// Otherwise the raw midpoint is used, for example (0,0) and (4,2) give
							// (2,1).
							if (p2.Viewport.PointReviseOnPaper == false)
							{
                                Point basePlaneNormal = p2.Viewport.BasePlaneNormal;
                                Point point = Plane.Project(Point.Empty, basePlaneNormal, p1.Point);
                                Point basePlaneNormal1 = p2.Viewport.BasePlaneNormal;
                                Point point1 = Plane.Project(Point.Empty, basePlaneNormal1, p2.Point);
                                Point point2 = (point + point1) * 0.5;
								rubberRectangle.Shape.Center = point2;
							}
							else
							{
                                Point point3 = (p1.Point + p2.Point) * 0.5;
								rubberRectangle.Shape.Center = point3;
							}
							this.SetRedrawRubber();
							visible = true;
						}
						else if (errors != null)
						{
							errors.Add("Do not come by area omission other than plan view.");
						}
					}
				}
			}
			
			// Hides the rubber on every path that didn't build a rectangle, including the
			// null-argument clear calls.
			if ((rubberItemOfRectangle != null) && (visible == false))
			{
				rubberItemOfRectangle.Visible = false;
			}
			
			return(visible);
		}
		//--- 操作メッセージを設定します。
		private void SetOperationMessage()
		{
			// None mode sets no message. In Create mode the message follows which selector is
			// active.
			switch (panel.ProcessType)
			{
				case HiddenLineManualPanel.ProcessTypes.Create:
					if (SelectItem == cmdSelectEntity)
					{
						this.OperationMessage = "Please choose electrical wire to omit area.";
					}
					else
					{
						if (SelectItem == cmdSelectPoint)
						{
							this.OperationMessage = "Please specify area to omit.";
						}
					}
					break;
					
				case HiddenLineManualPanel.ProcessTypes.Release:
					this.OperationMessage = "Please choose electrical wire to remove area omission.";
					break;
			}
		}

        #region 四角形のラバーをを初期化します。
        /// <summary>
        /// Builds the single rubber rectangle once. It is drawn in the fixed rubber colour and
        /// added to the command's rubber items, so SetRubberRectangle only needs to toggle and
        /// reshape it.
        /// </summary>
        private void CreateRubber()
        {
            rubberItemOfRectangle = new RubberOfPrimitive();

            System.Drawing.Color color = ValleLia.Application.SystemColors.Rubber;
            rubberItemOfRectangle.SetFixColor(color);
            rubberItemOfRectangle.LayoutID = 0;

            rubberRectangle = new Rectangle();
            rubberRectangle.PenColor = 7;
            rubberRectangle.PenWidth = 1;
            rubberRectangle.PenPattern = 4;

            rubberItemOfRectangle.Add(rubberRectangle);

            this.AddRubberItem(rubberItemOfRectangle);
        }
        #endregion
    }
}
