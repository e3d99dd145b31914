/*
 * Copies the selected entities in one of three layouts: one copy per picked destination (OnPoint),
 * an evenly spaced row from the base point (OnLine), or a grid over the box between base and
 * target (OnRange). OnInitialize gathers the entities, the viewport and layout, and the base
 * point, then builds the panels, point selectors and rubber items. SetSelectItem activates the
 * selector for the current mode. Mouse moves redraw a preview through ReproduceEntity with flush
 * false; a confirming pick or Enter calls it with flush true, then commits with
 * Message.Stock.Flush and FlushUpdateEntities. All three layouts funnel into ReproduceEntityOne,
 * which copies, rotates, moves and optionally connects the copies, sharing basePointEntity,
 * selectPoints, cy, textLock and popInError.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using static ValleLia.Application;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Primitives.Line;
using Rectangle = ValleLia.Primitives.Rectangle;
using Cube = ValleLia.Primitives.Cube;
using Message = ValleLia.Application.Message;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using PartsConnectPanel = ValleLia.Commands.Parts.PartsConnectPanel;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// 多重複写コマンドクラスです
    /// </summary>
	public class MultiReproduce : Reproduce
	{	
		/// <summary>
		/// Ribbon panel whose ReproduceType, InputMode, VectorType, NumX/NumY/NumZ, IsOnLineOver
		/// and Vector decide every layout; its change events are wired in OnInitialize.
		/// </summary>
		private MultiReproducePanel panel;		
		/// <summary>
		/// Created in OnInitialize only when facility entities are counted (kind MultiReproduce for
		/// a count of 2, JustConnect for 1 when a panel is to be added); null otherwise, and each
		/// connect step checks for null first.
		/// </summary>
		private PartsConnectPanel connectPanel;

		/// <summary>
		/// Built in OnShownContextForm; it stays null until the context form has been shown, which
		/// is what OnTypeChanged tests before rebuilding it.
		/// </summary>
		private ContextPanel contextPanel;
		/// <summary>
		/// Preview primitives: marker crosses, the dashed guide line, and the range rectangle or
		/// cube; cleared at the start of every ReproduceEntity call.
		/// </summary>
		private RubberOfPrimitive rubberItem;

		/// <summary>
		/// Destination selector for OnRange; its base point is set to basePointEntity in
		/// SetSelectItem.
		/// </summary>
		private SelectPoint selectPointRange;
		/// <summary>
		/// Destination selector for OnPoint and OnLine; its SelectByEnter flag is set when a copy
		/// was connected by PopIn and cleared by nearly every redraw.
		/// </summary>
		private SelectPoint selectPoint;
		/// <summary>
		/// Active only while the base point is being re-picked from the tracker or the context
		/// button.
		/// </summary>
		private SelectPoint selectBasePoint;
		/// <summary>
		/// First pick in OnPoint mode; it supplies the base point and the viewport and layout for
		/// the following copies.
		/// </summary>
		private SelectPoint selectStartPoint;
		/// <summary>
		/// Destinations already committed in OnPoint mode, in order; the last one is the rubber
		/// base for the next pick, and Back removes it.
		/// </summary>
		private PointArray selectPoints;

		/// <summary>
		/// Point every copy offset is measured from; it starts as the picked entity's BasePoint and
		/// is replaced by the start pick or by a base point re-pick.
		/// </summary>
		private Point basePointEntity;
		/// <summary>
		/// Set by ShowBasePointTracker and by the rotation controls; it lets OnPoint mode skip the
		/// start-point pick.
		/// </summary>
		private bool basePointMode;

		/// <summary>
		/// Null in three-dimensional mode; later code then falls back to world axes or
		/// CurrentViewport.
		/// </summary>
		private Viewport viewport;
        private Layout layout;
        private MultiReproducePanel.ReproduceTypes reproduceTypeBuck;
		private SelectEntity selectEntity;

		/// <summary>
		/// Rotation control on the context form, made only for OnPoint; its PlaneMatrix is copied
		/// into cy when its button is clicked.
		/// </summary>
		private SpotPartsRotateControl contextControl;
        /// <summary>
        /// Copied from the rotation control; when true, RotateMatrixEntities asks for text to keep
        /// its orientation using the view's ToPaperMatrix.
        /// </summary>
        private bool textLock;
        /// <summary>
        /// Copy of the last cursor point, kept so that a rotation change can replay OnMovePoint and
        /// redraw the preview at the same place.
        /// </summary>
        private SelectedPoint tempItemBak;

		/// <summary>
		/// Set by ReproduceEntityOne when PopIn returns 3; every commit path shows it after the
		/// flush and then resets it to empty.
		/// </summary>
		private string popInError;

        /// <summary>
        /// Ensures connect availability is worked out once, on the first copy made while
        /// connectPanel exists.
        /// </summary>
        private bool setEnabledConnect;
        /// <summary>
        /// Result of that check; OnTypeChanged restores it to connectPanel when the type returns to
        /// OnPoint.
        /// </summary>
        private bool isEnabledConnect;

        /// <summary>
        /// Passed by ref to DoCopy; OnSpuitedLine uses it to map a source entity's ID to the ID of
        /// its copy in newEntities.
        /// </summary>
        private ReplacedInformation info;

		/// <summary>
		/// 多重複写コマンドクラスのコンストラクタ
		/// </summary>
		public MultiReproduce()
		{
			this.EnabledUpdateAutoEnvelope = true;
			this.EnabledUpdateAutoWiringHiddenLine = true;
		}

    　　/// <summary>
        /// 多重複写コマンド状態を処理します。
        /// </summary>
        /// <param name="selectEntity">図形選択</param>
        /// <param name="status">コマンド状態</param>
		static public void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{		
			// The command is enabled only while at least one entity is selected.
			status.Enabled = (selectEntity.Count > 0 ? true : false);
		}

        /// <summary>
        /// 多重複写コマンドを初期化します
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">図形選択</param>
        /// <returns>中止する場合は、falseが返ります</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{	
            // Returning false here aborts the command when nothing is selected.
            this.ObjectStart = (selectEntity.Count > 0 ? true : false);
			if (!this.ObjectStart)
			{	
				return false;
			}

			this.selectEntity = selectEntity;

			// 図形
			DbEntities entities = GetEntities(selectEntity);
			// The expanded set (double lines for single lines, wall fixtures, linked beam
			// penetration areas) is what every copy is made from.
			this.entities = entities;

			if (entities != null && entities.Count > 0)
			{
				// In 2D the viewport and layout come from the tracker parameters; if these have no
				// viewport, the newest selection item (searched from the end) that has one
				// supplies both.
				if (this.DrawingMode == DrawingMode.TwoDimensional)
				{
					this.layout = selectEntity.TrackerParam.Layout;
					Viewport v = selectEntity.TrackerParam.Viewport;
					this.viewport = v;
					if (v == null)
					{
						for (int i = selectEntity.Count - 1; i >= 0; i--)
						{
							if (selectEntity[i].Viewport != null)
							{
								this.viewport = selectEntity[i].Viewport;
								this.layout = selectEntity[i].Layout;
								break;
							}
						}
					}
				}
				else 
				{
					// 3D keeps no viewport, so the preview and the grid use world axes or
					// CurrentViewport.
					this.layout = selectEntity.TrackerParam.Layout;					
					this.viewport = null;
				}

				// The default base point is the BasePoint of the tracked entity, or else of the
				// last selected item that is an Entity; if there is none, basePointEntity keeps
				// its default value.
				Entity pickEntity = selectEntity.TrackerParam.Entity as Entity;
				if (pickEntity == null)
				{
					for (int i = selectEntity.Count - 1; i >= 0; i--)
					{
						pickEntity = selectEntity[i].Entity as Entity;
						if (pickEntity != null)
						{
							break;
						}
					}
				}
				if (pickEntity != null)
				{
					basePointEntity = pickEntity.BasePoint;
				}

				this.panel = new MultiReproducePanel();
				System.Windows.Forms.Control control = this.panel;
				this.AddPanel(control, 20);
				// Type and input-mode changes reselect the active selector; vector type, vector
				// and count changes only redraw the preview through OnPanelChanged.
				this.panel.TypeChanged += new System.EventHandler(OnTypeChanged);
				this.panel.InputModeChanged += new System.EventHandler(OnInputModeChanged);
				this.panel.VectorTypeChanged += new System.EventHandler(OnPanelChanged);
				this.panel.VectorChanged += new System.EventHandler(OnPanelChanged);
				this.panel.NumChanged += new System.EventHandler(OnPanelChanged);

				connectPanel = null;

				int cntFacilityEntity = 0;
				// IsAddPanel fills cntFacilityEntity: a count of 2 gives a MultiReproduce connect
				// panel, a count of 1 with isAddPanel true gives JustConnect, and any other count
				// gives no panel.
				bool isAddPanel = IsAddPanel(entities, false, true, ref cntFacilityEntity);
				if (cntFacilityEntity == 2) 
				{
					connectPanel = new PartsConnectPanel(PartsConnectPanel.KindCommand.MultiReproduce);
				} 
				else 
				{
					if (isAddPanel && cntFacilityEntity == 1) 
					{
						connectPanel = new PartsConnectPanel(PartsConnectPanel.KindCommand.JustConnect);
					}
				}

				if (connectPanel != null) 
				{
					connectPanel.SetEnable();
					this.AddPanel(connectPanel, 20);
                    // Connecting is offered only for OnPoint; OnTypeChanged keeps this in step
                    // when the type changes.
                    connectPanel.EnabledConnect = (this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint);
				}

				this.selectPoint = new SelectPoint();
				this.selectBasePoint = new SelectPoint();
				this.selectStartPoint = new SelectPoint();
				this.selectPointRange = new SelectPoint();
				this.selectPointRange.Panel.AnglePitch = "X,Y";

				// 2D selectors use rubber-band selection and 3D selectors use normal selection,
				// for all four selectors alike.
				if (this.DrawingMode == DrawingMode.TwoDimensional)
				{	
					this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Rubber;
					this.selectBasePoint.SelectMode = SelectPoint.SelectModeFlags.Rubber;
					this.selectStartPoint.SelectMode = SelectPoint.SelectModeFlags.Rubber;
					this.selectPointRange.SelectMode = SelectPoint.SelectModeFlags.Rubber;
				}
				else
				{
					this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Normal;
					this.selectBasePoint.SelectMode = SelectPoint.SelectModeFlags.Normal;
					this.selectStartPoint.SelectMode = SelectPoint.SelectModeFlags.Normal;
					this.selectPointRange.SelectMode = SelectPoint.SelectModeFlags.Normal;
				}

				this.selectPoints = new PointArray();

				this.rubberItem = new RubberOfPrimitive();
				Color color = Application.SystemColors.Rubber;
				this.rubberItem.SetFixColor(color);
				// In 3D the preview is tagged with the command's layout so that it draws in that
				// layout; the outside-box rubber copies the same ID.
				if (this.DrawingMode == DrawingMode.ThreeDimensional)
				{
					Layout layout = this.layout;
					if (layout != null)
					{
						this.rubberItem.LayoutID = layout.ID;
					}
				}
				this.AddRubberItem(this.rubberItem);

				this.rubberOutSideItem = new RubberOfPrimitive();
				Color color2 = Application.SystemColors.Rubber;
				this.rubberOutSideItem.SetFixColor(color2);
				this.rubberOutSideItem.LayoutID = this.rubberItem.LayoutID;
				this.AddRubberItem(this.rubberOutSideItem);

				this.tempItemBak = null;
				// An identity cy means no rotation: RotateMatrixEntities skips rotating while cy
				// matches the identity.
				Matrix m = Matrix.Identity;
				this.cy = m;
				this.textLock = false;
				this.contextPanel = null;
				this.basePointMode = false;

				this.popInError = "";

                // Availability is left unset so the first copy computes it; until then connecting
                // counts as possible.
                this.setEnabledConnect = false;
                this.isEnabledConnect = true;
                return true;
			}
            // Reached when GetEntities found nothing to copy, for example when every selected
            // single line has no ID list for its viewport.
            GC.KeepAlive(this);
            return false;
		}

        /// <summary>
        /// 多重複写コマンドを開始します
        /// </summary>
		public override void OnStart()
		{
			// Records the outside box of the source entities; ReproduceEntityOne checks whether it
			// is empty to decide on trial connects and post-move steps.
			SetOriginalOutsideBox(entities, true);

			// When IsOverCount reports true for the entity set, the connect option starts cleared.
			if (connectPanel != null && IsOverCount(entities))
			{
				connectPanel.IsConnect = false;
			}

			SetSelectItem();
		}

        /// <summary>
        /// 多重複写コマンドを終了します
        /// </summary>
		public override void OnEnd()
		{
            // Restores marker colours and empties both rubber items so that no preview outlives
            // the command.
            if (this.MarkerPanel != null)
            {
                this.MarkerPanel.UpdateEntityFixColor();
            }
            this.rubberItem.Clear();
			this.rubberOutSideItem.Clear();
            GC.KeepAlive(this);

        }

        /// <summary>
        /// 多重複写コマンドが<Enter>キークリックされた時に動作します
        /// </summary>
		public override void OnEnter()
		{			
			// 入力モードが無効の時
			if (!panel.InputMode)
			{
				// Outside input mode, Enter only finishes an OnPoint run after at least one copy
				// has been committed; OnLine and OnRange end on their confirming pick instead.
				if (panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint &&
					this.FlushCount > 0)
				{
					CommandEnd();
				}
			}
			// 入力モードが有効の時
			else
			{								
				// In input mode the copies come from the panel values, so at least one count must
				// be positive: OnLine needs NumX > 0, and OnRange with VectorType 0 ignores NumZ
				// (NumX 0, NumY 2 passes; NumX 0, NumY 0, NumZ 3 does not).
				bool result = false;
				switch (panel.ReproduceType)
				{
					case MultiReproducePanel.ReproduceTypes.OnPoint:							
						result = true;
						break;

					case MultiReproducePanel.ReproduceTypes.OnLine:												
						result = (panel.NumX > 0);
						break;

					case MultiReproducePanel.ReproduceTypes.OnRange:
						if (panel.VectorType == 0)
						{
							result = (panel.NumX > 0 || panel.NumY > 0);
						}
						else
						{
							result = (panel.NumX > 0 || panel.NumY > 0 || panel.NumZ > 0);
						}
						break;
				}
				
				if (result)
				{
					// The pending preview is cancelled and then redrawn with flush true so that
					// connection steps run; the cube flag passed depends on whether an outside box
					// exists.
					if (!this.outsideBox.IsEmpty())
					{
						CancelUpdateEntities();		
						selectPoint.SelectByEnter = false;
						rubberOutSideItem.Visible = false;
						ReproduceEntity(null, false, true);
					}
					else
					{
						if (panel.InputMode)
						{
							CancelUpdateEntities();		
							selectPoint.SelectByEnter = false;
							rubberOutSideItem.Visible = false;
							ReproduceEntity(null, true, true);
						}
					}

					// Stocked messages are flushed before the entity updates are committed; any
					// connection error stored during the redraw is shown after the commit and then
					// cleared.
					Message.Stock.Flush();					
					FlushUpdateEntities();
					if (!string.IsNullOrEmpty(this.popInError))
					{
						Message.Error(this.popInError);
					}
					this.popInError = "";
					selectPoint.SelectByEnter = false;
					rubberOutSideItem.Visible = false;

					CommandEnd();
				}
			}
		}

        /// <summary>
        /// 多重複写コマンドが<Enter>キークリックされた時にコマンド状態を処理します。
        /// </summary>
        /// <param name="status">コマンド状態</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Mirrors OnEnter case by case, so Enter is enabled exactly when OnEnter would act.
			if (!panel.InputMode)
			{
				switch (panel.ReproduceType)
				{
					case MultiReproducePanel.ReproduceTypes.OnPoint:							
						status.Enabled = (this.FlushCount > 0);
						break;

					case MultiReproducePanel.ReproduceTypes.OnLine:		
						status.Enabled = false;
						break;

					case MultiReproducePanel.ReproduceTypes.OnRange:
						status.Enabled = false;
						break;
				}
			}
			else
			{
				switch (panel.ReproduceType)
				{
					case MultiReproducePanel.ReproduceTypes.OnPoint:							
						status.Enabled = true;
						break;

					case MultiReproducePanel.ReproduceTypes.OnLine:			
						status.Enabled = (panel.NumX > 0);
						break;

					case MultiReproducePanel.ReproduceTypes.OnRange:
						if (panel.VectorType == 0)
						{
							status.Enabled = (panel.NumX > 0 || panel.NumY > 0);
						}
						else
						{
							status.Enabled = (panel.NumX > 0 || panel.NumY > 0 || panel.NumZ > 0);
						}
						break;
				}
			}
            GC.KeepAlive(this);
        }

		/// <summary>
		/// 多重複写コマンドが<BackSpace>キークリックされた時に動作します
		/// </summary>
		public override void OnBack()
		{
			// Back steps back one stage: it leaves input mode, abandons a base point re-pick,
			// undoes the last committed copy, drops the start point, or ends the command with the
			// selection kept.
			this.rubberItem.Clear();
			this.rubberOutSideItem.Clear();

			CancelUpdateEntities();
			this.selectPoint.SelectByEnter = false;
			rubberOutSideItem.Visible = false;

			if (this.panel.InputMode)
			{
				// Leaving input mode also discards any rotation by resetting cy to identity.
				this.panel.InputMode = false;
				Matrix m = Matrix.Identity;
				this.cy = m;
				SetSelectItem();
			}
			else
			{
				if (this.SelectItem == this.selectBasePoint)
				{
					SetSelectItem();
				}
				else
				{
					// Each committed copy has a matching entry in selectPoints, so removing the
					// last entry and calling Undo keep the two in step: after picks A and B, Back
					// undoes B and the next rubber starts from A.
					if (this.FlushCount > 0)
					{
						if (this.selectPoints.Count > 0)
						{
							var index = this.selectPoints.Count - 1;
							this.selectPoints.RemoveAt(index);
						}

						this.Undo();
						SetSelectItem();
					}
					else
					{
						// With nothing committed in OnPoint mode at the destination step, Back
						// returns to the start-point pick; at any other step it ends the command
						// and reselects.
						if (this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint)
						{
							if (this.SelectItem == this.selectPoint)
							{
								this.basePointMode = false;
								this.selectPoints.Clear();
								this.selectStartPoint.Clear();

								SetSelectItem();
							}
							else
							{
                                this.ReSelectOnEnd = true;
                                CommandEnd();
							}
						}
						else
						{
                            this.ReSelectOnEnd = true;
                            CommandEnd();
						}
					}
				}
			}
		}

        /// <summary>
        /// 多重複写コマンドが<BackSpace>キークリックされた時にコマンド状態を処理します。
        /// </summary>
        /// <param name="status">コマンド状態</param>
		public override void OnBackStatus(CommandStatus status)
		{
			// Back is always available, since at worst it ends the command.
			status.Enabled = true;
            GC.KeepAlive(this);
		}

		/// <summary>
		/// 表示されている動作設定パネルを処理します。処理を追加する場合に使用します。
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// No context panel is built while the base point is being re-picked.
			if (this.SelectItem != this.selectBasePoint)
			{
				this.contextPanel = new ContextPanel();
				MultiReproducePanel control = new MultiReproducePanel();
				control.InitContextPanel(this.panel);
				this.contextPanel.AddControl(control);

				if (this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint)
				{
					// The rotation control exists only in OnPoint mode; IsContextAxis turns off
					// its axis option when a wire is selected.
					this.contextControl = new SpotPartsRotateControlAxis(false, true, IsContextAxis());
					#region
					// The control's orientation comes from the last cursor point's viewport, else
					// from the command viewport, else from world Z as normal and X as reference
					// vector.
					if (this.tempItemBak != null && this.tempItemBak.Viewport != null)
					{
						// After a connected copy, cy is recomputed as popInMatrix times the
						// inverse of defaultMatrix before the control is set.
						if (this.selectPoint.SelectByEnter)
						{
							Matrix vp = this.defaultMatrix.Inverse();
							Matrix pc = this.popInMatrix * vp;
							this.cy = pc;
						}
						Point cVector = this.tempItemBak.Viewport.Normal;
						Point vVector = this.tempItemBak.Viewport.Vector;
						this.contextControl.SetMatrix(vVector, cVector, this.cy);
					}
					else if (this.viewport != null)
					{
						Point cVector = this.viewport.Normal;
						Point vVector = this.viewport.Vector;
						this.contextControl.SetMatrix(vVector, cVector, this.cy);
					}
					else
					{
						Point cVector = Point.ZVector;
						Point vVector = Point.XVector;
						this.contextControl.SetMatrix(vVector, cVector, this.cy);
					}
					#endregion
					this.contextControl.ButtonClickEvent += new System.EventHandler(ContextControlClick);
					this.contextControl.textLockCheckedChangedEvent += new System.EventHandler(ContextCheckBoxChecked);
					// Rotating by a line starts a line spuit, whose result arrives in
					// OnSpuitedLine.
					this.contextControl.ButtonRotateByLineClickEvent +=new EventHandler(ContextRotateByLineClick);

					this.contextPanel.AddControl(this.contextControl);
				}

				#region./* 基準点の変更ボタン */
				string text = "基準点の変更";
				this.contextPanel.AddButton(text, new System.EventHandler(OnChangeBasePoint));
				#endregion
				// A JustConnect panel linked to the ribbon's connect panel through SetRibbonPanel
				// is added for OnPoint only.
				if (this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint &&
                    connectPanel != null)
				{
					PartsConnectPanel pcp = new PartsConnectPanel(PartsConnectPanel.KindCommand.JustConnect);
					pcp.SetRibbonPanel(connectPanel);
					this.contextPanel.AddControl(pcp);
				}
				contextForm.Panel = this.contextPanel;
			}
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 多重複写コマンドでMouseMoveが行われた時に動作します
        /// </summary>
        /// <param name="tempItem">一時アイテム</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Each move first discards the previous uncommitted preview and clears the connected
			// flag.
			CancelUpdateEntities();
			selectPoint.SelectByEnter = false;
			rubberOutSideItem.Visible = false;

			// While the start point is being picked, no preview is drawn and tempItemBak is not
			// updated.
			if (this.SelectItem != this.selectStartPoint)
			{
				if (tempItem == null)
				{
					this.tempItemBak = null;
				}
				else
				{
					// A copy is kept, so a later replay from ContextControlClick uses the point as
					// it was at this move.
					this.tempItemBak = new SelectedPoint();
					this.tempItemBak.Copy(tempItem);
				}
				if (this.SelectItem == this.selectPoint ||
					this.SelectItem == this.selectPointRange)
				{
					// The preview includes the outside cube but is not committed; SetVectorToPanel
					// then shows the offset on the ribbon.
					ReproduceEntity(tempItem, true, false);
					SetVectorToPanel(tempItem);
				}
			}
		}

        /// <summary>
        /// 多重複写コマンドでカーソルがタイトルバーまたは、ステータスバーに移動した時に動作します
        /// </summary>
		public override void OnLeavePoint()
		{
			// When the cursor leaves the canvas, both previews are hidden and the ribbon vector is
			// emptied.
			CancelUpdateEntities();
			selectPoint.SelectByEnter = false;
			rubberItem.Visible = false;
			rubberOutSideItem.Visible = false;
			SetVectorToPanel(null);
		}

        /// <summary>
        /// 点選択の状態から変化した時に動作します。基準点の設定に使用します。
        /// </summary>
		public override void OnSelectChangedPoint()
		{
			CancelUpdateEntities();
			rubberOutSideItem.Visible = false;
			selectPoint.SelectByEnter = false;

			// On a base point re-pick, the first picked point replaces basePointEntity, viewport
			// and layout; an empty selection keeps the old values. SetSelectItem then returns to
			// the mode's own selector.
			if (this.SelectItem == this.selectBasePoint)
			{
				if (this.selectBasePoint.Count > 0)
				{
					this.basePointEntity = this.selectBasePoint[0].Point;
					this.viewport = this.selectBasePoint[0].Viewport;
					this.layout = this.selectBasePoint[0].Layout;
				}
				SetSelectItem();
			}
			else 
			{						
				switch (this.panel.ReproduceType)
				{
					#region/* １点 */
					case MultiReproducePanel.ReproduceTypes.OnPoint:						
						if (this.SelectItem == this.selectStartPoint)
						{
							if (this.selectStartPoint.Count > 0)
							{
								// In 2D the start pick sets the viewport; in 3D the viewport is
								// cleared and only the layout is taken.
								if (this.DrawingMode == DrawingMode.TwoDimensional)
								{
									this.viewport = this.selectStartPoint[0].Viewport;
									this.layout = this.selectStartPoint[0].Layout;
								}
								else
								{
									this.viewport = null;
									this.layout = this.selectStartPoint[0].Layout;
								}
								Point point = this.selectStartPoint[0].Point;

								// If the viewport normal lies on an axis and the start point is
								// not on one of the copied entities, the pick's depth in viewport
								// coordinates is replaced by the entity base point's depth: a base
								// at view Z 3000 and a pick at view Z 0 give a start point at view
								// Z 3000.
								if (this.viewport != null)
								{
									Point normal = this.viewport.Normal;
									if (normal.IsAxisVector())
									{
										// 始点が複写図形上にない場合、Z位置を調整する
										bool onSameEntity = false;
										if (this.selectStartPoint[0].Entity != null && 
											this.entities != null)
										{
											DbEntity entity = this.selectStartPoint[0].Entity;
											if (entities.Contains(entity.ID) == true)
											{
												// 同じ図形を対象としている時は、処理をスキップ
												onSameEntity = true;
											}
										}

										if (!onSameEntity)
										{
											Matrix m1 = this.viewport.TransformMatrix;
											// basePointEntity is moved into viewport coordinates
											// only so that its Z can be read; it is overwritten
											// with the adjusted point below.
											this.basePointEntity *= m1;

											Matrix m2 = this.viewport.TransformMatrix;
											point *= m2;

											point.Z = this.basePointEntity.Z;

											Matrix m3 = this.viewport.TransformReverseMatrix;
											point *= m3;
										}
									}
								}

								this.basePointEntity = point;
							}
						}
						else if (this.SelectItem == this.selectPoint)
						{
							if (this.selectPoint.Count > 0)
							{
								// The pick is committed straight away; the point is then recorded
								// for chaining and the selector is cleared for the next
								// destination.
								ReproduceEntity(this.selectPoint[0], false, true);							
								Message.Stock.Flush();													
                                FlushUpdateEntities();
                                if (!string.IsNullOrEmpty(this.popInError))
								{
									Message.Error(this.popInError);
								}
								this.popInError = "";
								selectPoint.SelectByEnter = false;								
                                								
								var point = this.selectPoint[0].Point;
								this.selectPoints.Add(point);
								this.selectPoint.Clear();
							}
						}
						
						SetSelectItem();
						break;
					#endregion

					#region/* ２点 */
					case MultiReproducePanel.ReproduceTypes.OnLine:	
						// In OnLine one confirming pick commits the whole row and ends the
						// command; any other state just reselects.
						if (this.SelectItem == this.selectPoint &&
							this.selectPoint.Count > 0)
						{
							ReproduceEntity(this.selectPoint[0], false, true);											
							Message.Stock.Flush();													
							FlushUpdateEntities();
							if (!string.IsNullOrEmpty(this.popInError))
							{
								Message.Error(this.popInError);
							}
							this.popInError = "";
							selectPoint.SelectByEnter = false;															

							CommandEnd();
						}
						else
						{
							SetSelectItem();
						}
						break;
					#endregion

					#region/* ３点 */
					case MultiReproducePanel.ReproduceTypes.OnRange:					
						// In OnRange one confirming pick commits the whole grid and ends the
						// command.
						if (this.SelectItem == this.selectPointRange &&
							this.selectPointRange.Count > 0)
						{
							ReproduceEntity(this.selectPointRange[0], false, true);
							Message.Stock.Flush();	
							FlushUpdateEntities();		
							if (!string.IsNullOrEmpty(this.popInError))
							{
								Message.Error(this.popInError);
							}
							this.popInError = "";
							selectPoint.SelectByEnter = false;							

							CommandEnd();
						}
						else
						{
							SetSelectItem();
						}
						break;
					#endregion
				}
			}
		}

        /// <summary>
        /// スポイトした線でコマンド実行をした時に呼び出されます
        /// </summary>
        /// <param name="key">SpuitLineメソッドを呼び出した時に入力したキー</param>
        /// <param name="item">選択された線</param>
        public override void OnSpuitedLine(string key,SelectedLine item)
        {

            // Redraws the preview first, as ContextControlClick does; the rest needs a tracked
            // entity and the copy of it made by the latest DoCopy.
            if (this.panel.InputMode)
			{
				OnPanelChanged(null, null);
			}
            else
            {
                if (this.SelectItem == this.selectStartPoint)
				{
					this.basePointMode = true;
					SetSelectItem();
					ReproduceEntity(null, true, false);
                }
                else
                {
                    OnMovePoint(this.tempItemBak);
                }
            }
            if (this.selectEntity.TrackerParam.Entity == null)
            {
                GC.KeepAlive(this);
                return;
            }
            ValleLia.Math.Line line = item.Line;
            Viewport viewport = item.Viewport;
            DbEntity tEntity = this.selectEntity.TrackerParam.Entity;
            // info maps the tracked entity's ID to its copy in newEntities, so the angle is
            // measured on the copy as currently previewed.
            DbEntity entity = this.newEntities[this.info.GetNewID(tEntity.ID)];
            double angle = base.GetRotateAngleWithEntityToLine(entity, line, viewport);
            // A zero angle leaves the rotation unchanged; otherwise a Z rotation is multiplied
            // into the control and ContextControlClick applies it to cy and redraws.
            if(angle==0.0)
            {
                GC.KeepAlive(this);
                return;
            }
            Matrix m = Matrix.RotationZ(angle);
            this.contextControl.MultipleMatrix(m);
            this.ContextControlClick(this,null);
        }
        /// <summary>
        /// 線のスポイトがキャンセルされた時に呼び出されます
        /// </summary>
        /// <param name="key">SpuitLineメソッドを呼び出した時に入力したキー</param>
        public override void OnCancelSpuitLine(string key)
        {
        }

        /// <summary>
        /// 図面面が変更された時に動作します。
        /// </summary>
        /// <param name="id">変更された作業平面</param>
        /// <remarks>処理を追加する場合に使用します。</remarks>
        public override void OnDrawingPlaneChanged(uint id)
		{
			// A change of drawing plane redraws the preview, because plane axes feed the vector
			// mapping.
			OnPanelChanged(null, null);
		}
        #region/* パネル動作 */

		private void OnTypeChanged(object sender, EventArgs e)
		{
			SetSelectItem();

			if (connectPanel != null) 
			{
				if (this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint)
				{
					// Returning to OnPoint restores the cached availability; the other types never
					// connect.
					connectPanel.EnabledConnect = isEnabledConnect;
				}
				else 
				{
					connectPanel.EnabledConnect = false;
				}
			}

			// The context panel is rebuilt only if it has been shown; this time the rotation
			// orientation comes from the start point's normal and vector when one was picked.
			if (this.contextPanel != null)
			{
				int cHeight = this.contextPanel.Height;
				this.contextPanel.ClearControl();
				MultiReproducePanel control = new MultiReproducePanel();
				control.InitContextPanel(this.panel);
				this.contextPanel.AddControl(control);

				if (this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint)
				{
					this.contextControl = new SpotPartsRotateControlAxis(false, true, IsContextAxis());
					
					if (this.selectStartPoint != null && this.selectStartPoint.Count > 0)
					{
						Point mVector = this.selectStartPoint[0].Normal;
						Point vVector = this.selectStartPoint[0].Vector;
						this.contextControl.SetMatrix(vVector, mVector, this.cy);
					}
					else if (this.viewport != null)
					{
						Point mVector = this.viewport.Normal;
						Point vVector = this.viewport.Vector;
						this.contextControl.SetMatrix(vVector, mVector, this.cy);
					}
					else
					{
						Point mVector = Point.ZVector;
						Point vVector = Point.XVector;
						this.contextControl.SetMatrix(vVector, mVector, this.cy);
					}
					this.contextControl.ButtonClickEvent += new System.EventHandler(ContextControlClick);
					this.contextControl.textLockCheckedChangedEvent += new System.EventHandler(ContextCheckBoxChecked);

					this.contextPanel.AddControl(this.contextControl);
				}
				#region./* 基準点の変更ボタン */
				string text = "基準点の変更";
				this.contextPanel.AddButton(text, new System.EventHandler(OnChangeBasePoint));
				#endregion
				if (this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint &&
                    connectPanel != null)
				{
					PartsConnectPanel pcp = new PartsConnectPanel(PartsConnectPanel.KindCommand.JustConnect);
					pcp.SetRibbonPanel(connectPanel);
					this.contextPanel.AddControl(pcp);
				}
				#region/* パネルの高さ調整 */
				// The form is resized by the change in panel height: a panel that grows from 120
				// to 180 adds 60 to the form height.
				if (this.contextPanel.ParentForm != null)
				{
					int dif = this.contextPanel.Height - cHeight;
					Form form = this.contextPanel.ParentForm;
					form.Height += dif;
				}
				#endregion
			}
            GC.KeepAlive(this);
        }
		
		private void OnInputModeChanged(object sender, EventArgs e)
		{
			SetSelectItem();
		}

		private void OnPanelChanged(object sender, EventArgs e)
		{
			// In input mode the preview is redrawn from the panel values; otherwise RepeatTemp
			// handles it.
			if (this.panel.InputMode)
			{			
				CancelUpdateEntities();
				selectPoint.SelectByEnter = false;
				rubberOutSideItem.Visible = false;
				ReproduceEntity(null, true, false);
			}
			else
			{
				RepeatTemp();
			}
		}
        #endregion

        #region/* 直接ボタン動作 */

		private void OnChangeBasePoint(object sender, EventArgs e)
		{
			// The context button behaves exactly like clicking the base point tracker.
			OnTrackerClicked(null, null);
		}
        #endregion

        #region/* トラッカー動作 */
		private void OnTrackerClicked(Tracker tracker, Drawing.TrackerEventArgs e)
		{
			// Starts a base point re-pick: the tracker and any uncommitted preview are removed and
			// the selector is emptied before it is activated.
			ClearTracker();

			CancelUpdateEntities();
			this.selectPoint.SelectByEnter = false;
			rubberOutSideItem.Visible = false;

			this.selectBasePoint.Clear();
			this.SelectItem = this.selectBasePoint;
			Invalidate();
			SetOperationMessage();
		}
		#endregion

        #region/* コマンドサブルーチン */
		/// <summary>
		/// A single tracker is shown at basePointEntity; in 3D it uses the command's layout,
		/// otherwise the current layout and viewport. Showing it also sets basePointMode.
		/// </summary>
		private void ShowBasePointTracker()
		{
			ClearTracker();

			Tracker tracker;
			Trackers trackers = new Trackers();
			tracker = new Tracker();
			tracker.CursorName = "BasePoint";
			tracker.Clicked += new Drawing.TrackerEventHandler(OnTrackerClicked);
			tracker.ToolTipText = "基準位置の変更";
			tracker.Point = this.basePointEntity;
			tracker.ClientColorNo = SystemColorNo.MarkerA;
			Layout layout = this.layout;
			if (this.DrawingMode == DrawingMode.ThreeDimensional && layout != null)
			{
				tracker.LayoutID = layout.ID;
			}
			else
			{
				tracker.LayoutID = CurrentLayoutID;
				tracker.Viewport = CurrentViewport;
			}
			trackers.Add(tracker);
			this.AddTrackers(trackers);
			this.basePointMode = true;
			Invalidate();
		}

		private void SetSelectItem()
		{
			this.rubberItem.Visible = false;
			this.rubberOutSideItem.Visible = false;

			if (this.panel.InputMode == false)
			{
				switch (panel.ReproduceType)
				{
					case MultiReproducePanel.ReproduceTypes.OnPoint:
						// OnPoint waits for a start point, with rotation reset, until one is
						// picked or basePointMode is set. After that the destination rubber starts
						// from the last committed destination, or from basePointEntity before the
						// first one, so copies chain from pick to pick.
						if (this.selectStartPoint.Count == 0 && this.basePointMode == false)
						{
							tempItemBak = null;
							Matrix m = Matrix.Identity;
							this.cy = m;
							this.SelectItem = this.selectStartPoint;
							this.ClearTracker();
						}
						else
						{
							ShowBasePointTracker();
							this.SelectItem = this.selectPoint;
							if (this.selectPoints.Count == 0)
							{
								this.selectPoint.SetBasePoint(this.basePointEntity);
							}
							else
							{
								var index = this.selectPoints.Count - 1;
								var point = this.selectPoints[index];
								this.selectPoint.SetBasePoint(point);							
							}
						}
						break;

					case MultiReproducePanel.ReproduceTypes.OnLine:
						this.SelectItem = this.selectPoint;
						this.selectPoint.SetBasePoint(this.basePointEntity);
						ShowBasePointTracker();
						break;

					case MultiReproducePanel.ReproduceTypes.OnRange:
						this.SelectItem = this.selectPointRange;
						this.selectPointRange.SetBasePoint(this.basePointEntity);
						ShowBasePointTracker();
						break;
				}
			}
			else
			{
				// In input mode no point selector is active; only the tracker is shown, and the
				// preview is drawn from the panel values below.
				this.SelectItem = null;

				switch (this.panel.ReproduceType)
				{
					case MultiReproducePanel.ReproduceTypes.OnPoint:
						ShowBasePointTracker();
						break;

					case MultiReproducePanel.ReproduceTypes.OnLine:
						ShowBasePointTracker();
						break;

					case MultiReproducePanel.ReproduceTypes.OnRange:
						ShowBasePointTracker();
						break;
				}
			}

			// The prompt depends on the selector chosen above, so it must be set after SelectItem
			// changes.
			SetOperationMessage();

			if (panel.InputMode)
			{	
				CancelUpdateEntities();
				selectPoint.SelectByEnter = false;
				rubberOutSideItem.Visible = false;
				ReproduceEntity(null, true, false);
			}
			else
			{
                // Outside input mode nothing is drawn here; the preview waits for the next mouse
                // move.
                CancelUpdateEntities();
                selectPoint.SelectByEnter = false;
				rubberOutSideItem.Visible = false;
			}
		}

		private void SetOperationMessage()
		{
			if (this.SelectItem == this.selectBasePoint)
			{
				this.OperationMessage = "基準点を指定します";
			}
			else if (this.SelectItem == this.selectStartPoint)
			{
				this.OperationMessage =	"基準点を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";				
			}
			else if (this.SelectItem == this.selectPoint)
			{
				this.OperationMessage = "複写先を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";			
			}
			else if (this.SelectItem == this.selectPointRange)
			{
				this.OperationMessage = "複写先を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";				
			}
			else if (this.SelectItem == null)
			{
				this.OperationMessage =	"リボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力し確定(Enter)します";
			}			
		}

		/// <summary>
		/// Nothing is written to the panel in input mode, since the user is typing the vector
		/// there.
		/// </summary>
		private void SetVectorToPanel(SelectedPoint tempItem)
		{
			#region/* 含位置の設定 */
			if (panel.InputMode)
			{
                GC.KeepAlive(this);
            }
			else
			{
				if (tempItem != null)
				{
					Point vector = new Point();
					switch (panel.ReproduceType)
					{
						case MultiReproducePanel.ReproduceTypes.OnPoint:							
							// In OnPoint the offset is measured from the selector's base point
							// only after a start point exists; otherwise it stays zero.
							if (selectStartPoint.Count > 0)
							{
								Point startPoint = selectPoint.GetBasePoint();
								vector = tempItem.Point - startPoint;
							}
							break;

						case MultiReproducePanel.ReproduceTypes.OnLine:												
							Point selPoint = selectPoint.GetBasePoint();
							vector = tempItem.Point - selPoint;
							break;

						case MultiReproducePanel.ReproduceTypes.OnRange:
							Point selPointRange = selectPointRange.GetBasePoint();
							vector = tempItem.Point - selPointRange;
							break;
					}

				
					// With VectorType 0 and a viewport, the offset is re-expressed with
					// Point.Valvavan against the drawing plane X, Y and normal vectors, so the
					// panel shows plane-relative distances.
					if (panel.VectorType == 0)
					{
						if (this.viewport != null)
						{
							Point oldVector = vector;
							Point vVector = this.viewport.DrawingPlaneVector;
							vector.X = Point.Valvavan(vVector, vector);
							Point yVector = this.viewport.DrawingPlaneYVector;
							vector.Y = Point.Valvavan(yVector, oldVector);
							Point nVector = this.viewport.DrawingPlaneNormal;
							vector.Z = Point.Valvavan(nVector, oldVector);
						}
					}

					panel.Vector = vector;
				}
				else
				{
					// A null cursor point empties the panel vector.
					Point empty = Point.Empty;
					panel.Vector = empty;
				}
				GC.KeepAlive(this);
			}
			#endregion
		}
        #endregion

        #region/* 描画処理 */
		private bool ReproduceEntity(SelectedPoint selectedPoint, bool cubeDisp, bool flush)
		{
			#region/* 初期化 */
			// Both rubbers are emptied and made visible, so each call draws a complete new
			// preview.
			this.rubberItem.Clear();
			this.rubberItem.Visible = true;
			this.rubberOutSideItem.Clear();
			this.rubberOutSideItem.Visible = true;
			#endregion
		
			Point selPoint = new Point();
			#region/* 含位置の設定 */
			// When picking, the target is the pick, or basePointEntity when there is none. In
			// input mode it is the panel vector added to basePointEntity; with VectorType 0, Z is
			// dropped and X and Y are laid along the drawing plane axes: vector (100, 200) on a
			// plane with X (1,0,0) and Y (0,0,1) gives base plus (100, 0, 200).
			if (!panel.InputMode)
			{
				if (selectedPoint == null)
				{
					selPoint = this.basePointEntity;
				}
				else
				{
					selPoint = selectedPoint.Point;
				}
			}
			else
			{
				selPoint = panel.Vector;

				if (panel.VectorType == 0)
				{
					selPoint.Z = 0;
					if (viewport != null)
					{
						Point xVector = viewport.DrawingPlaneVector * selPoint.X;
						Point yVector = viewport.DrawingPlaneYVector * selPoint.Y;
						selPoint = xVector + yVector;
					}
				}

				selPoint += this.basePointEntity;
			}
			#endregion
			switch (this.panel.ReproduceType)
			{
				#region/* ボックス載荷 */
				case MultiReproducePanel.ReproduceTypes.OnPoint:					
					if (!panel.InputMode)
					{
						// When picking, OnPoint draws nothing until a start point or basePointMode
						// exists.
						if (this.selectStartPoint.Count == 0 && this.basePointMode == false)
						{
							break;
						}
					}
					else if (this.selectStartPoint.Count > 0 && this.selectPoints.Count > 0)
					{
						int index = this.selectPoints.Count - 1;
						Point prePoint = this.selectPoints[index] - this.basePointEntity;
						selPoint += prePoint;
					}

					ReproduceEntityOne(selPoint, selectedPoint, cubeDisp, flush);
					break;
				#endregion
				#region/* １列載荷 */
				case MultiReproducePanel.ReproduceTypes.OnLine:
					ReproduceEntityLine(selPoint, selectedPoint, cubeDisp, flush);
					break;
				#endregion
				#region/* 面載荷 */
				case MultiReproducePanel.ReproduceTypes.OnRange:					
					ReproduceEntityRectangle(selPoint, cubeDisp,flush);
					break;
				#endregion
			}
			// Always returns true; none of the callers use the result.
			return true;
		}

		private void ReproduceEntityOne(Point selPoint, SelectedPoint selectedPoint, bool cubeDisp, bool flush)
		{
			// Each copy starts with no error. The first block is a trial connect, made only for an
			// OnPoint pick when the original outside box is empty: copies are made at the base
			// point, rotated, and passed to PopIn with the pick offset.
			popInError = "";
			bool isPoppedIn = false;

			// 決定前に行う描画
			if (this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint && 
				selectedPoint != null)
			{
				if (this.originalOutsideBox.IsEmpty())
				{
					SetOutsideBox(null);

					Viewport view;
					if (this.viewport != null)
					{
						view = this.viewport;
					}
					else
					{
						view = CurrentViewport;
					}

					// Wire points are captured from the viewport before DoCopy and handed back
					// after it, both here and in the regular path below.
					List<KeyValuePair<uint, PointArray>> table = SetElectricWirePoints(entities, view);

					Viewport v2 = selectedPoint.Viewport;
					Point vector = selPoint - this.basePointEntity;
					Point newPoint = this.basePointEntity;
					DoCopy(entities, newPoint, this.layout, this.viewport, v2, ref this.info);
					SetElectricWireBuckupPoints(entities, table);

					// 接続可能な設備があるかチェック
					if (this.connectPanel != null && !this.setEnabledConnect)
					{
						this.setEnabledConnect = true;
						// Connecting is disabled only when there is no pop-in facility, no
						// container route, and no wire-to-facility connection among the copies.
						if (GetPopInFacilityEntity(this.newEntities) == null &&
							!CanPopInContainerRoute(this.newEntities) &&
							!CanConnectElectricWireAndFacilityEntity(this.newEntities, false)) 
						{
							this.isEnabledConnect = false;
						}
						else 
						{
							this.isEnabledConnect = true;
						}

						this.connectPanel.EnabledConnect = this.isEnabledConnect;
					}

					RotateMatrixEntities(this.newEntities, newPoint, v2);
					
					if (this.connectPanel != null &&
					    this.connectPanel.IsConnect &&
					    this.connectPanel.EnabledConnect) 
					{
						// PopIn receives the inverse of IsMatchSize as its type flag.
						bool popType = !this.connectPanel.IsMatchSize;
						int ret = PopIn(this.newEntities, selectedPoint, vector, popType);
						if (ret != 0) 
						{                            
							// Unless the copy was connected (1), it is cancelled, as for 0, so the
							// plain copy below does not add a second set. A ret of 3 means no member
							// or material subset exists; the message is stored and shown after the flush.
							if (ret == 3) 
							{
								CancelUpdateEntities();
								this.popInError = "部材または材料サブセットがないため、接続できません";
							}
							else if (ret == 1) 										
							{
								this.selectPoint.SelectByEnter = true; 
								isPoppedIn = true;
							}
							else
							{
								CancelUpdateEntities();
							}
						} 
						else 
						{
							CancelUpdateEntities();							
						}						
					}
					else 
					{
						CancelUpdateEntities();						
					}	
				}
			}

			// The regular copy runs unless PopIn connected the copies; cubeDisp decides whether
			// the outside box of the sources is shown.
			if (!isPoppedIn)
			{
				if (cubeDisp)
				{
					SetOutsideBox(entities);
				}
				else
				{
					SetOutsideBox(null);
				}


				#region/* 回転モードの変更 */
				Viewport vp = null;
				if (selectedPoint != null)
				{
					vp = selectedPoint.Viewport;
				}
				Viewport wireView;
				Viewport v = this.viewport;
				if (v != null)
				{
					wireView = v;
				}
				else
				{
					wireView = CurrentViewport;
				}

				List<KeyValuePair<uint, PointArray>> pointTable = SetElectricWirePoints(entities, wireView);		
				
				Point orginalPoint = this.basePointEntity;
				DoCopy(entities, orginalPoint, this.layout, this.viewport, vp, ref this.info);
				
				SetElectricWireBuckupPoints(entities, pointTable);
				if (this.connectPanel != null && !this.setEnabledConnect) 
				{
					setEnabledConnect = true;
					if (GetPopInFacilityEntity(this.newEntities) == null &&
						!CanPopInContainerRoute(this.newEntities) &&
						!CanConnectElectricWireAndFacilityEntity(this.newEntities, false)) 
						{
						this.isEnabledConnect = false;
					}
					else 
					{
						this.isEnabledConnect = true;
					}
	                this.connectPanel.EnabledConnect = this.isEnabledConnect;
				}

				// Rotation uses the pick's viewport when there is a pick, else the command
				// viewport; the pivot is the base point, so rotating happens before the move.
				if (selectedPoint != null)
				{
					RotateMatrixEntities(this.newEntities, orginalPoint, selectedPoint.Viewport);
				}
				else
				{
					RotateMatrixEntities(this.newEntities, orginalPoint, this.viewport);
				}
			
				// Copies are moved by the target's offset from the base: base (0,0,0) and target
				// (500,0,0) shift every copy by 500 along X.
				Point dragPoint = (selPoint - this.basePointEntity);

				this.ReproduceEntities(this.newEntities, dragPoint, this.viewport);
				#endregion

				// Post-move steps run only when the original outside box is empty. Wire and
				// facility connections are made only on a committed (flush) copy with connecting
				// enabled; otherwise committed copies are adjusted by their wires.
				if (this.originalOutsideBox.IsEmpty())
				{
					if (selectedPoint != null)
					{
						PopInFixtureAndBeamPenetrationArea(this.newEntities, selectedPoint.Viewport, selectedPoint.SearchEntity);

						if (flush) 
						{
							if (this.connectPanel != null &&
							    this.connectPanel.IsConnect &&
							    this.connectPanel.EnabledConnect) 
							{
								ConnectElectricWireToFacilityEntity(this.newEntities, selectedPoint.Viewport);
								ConnectFacilityEntityToElectricWire(this.newEntities, selectedPoint.Viewport, selectedPoint.SearchEntity);
							}
							else 
							{
								AdjustmentPointByElectricWire(this.newEntities);
							}
						}
					}
					else
					{
						PopInFixtureAndBeamPenetrationArea(this.newEntities, this.viewport, null);

						if (flush) 
						{
							if (this.connectPanel != null &&
							    this.connectPanel.IsConnect &&
							    this.connectPanel.EnabledConnect) 
							{
								ConnectElectricWireToFacilityEntity(this.newEntities, this.viewport);
								ConnectFacilityEntityToElectricWire(this.newEntities, this.viewport, null);
							}
							else 
							{
								AdjustmentPointByElectricWire(this.newEntities);
							}
						}
					}

					if (this.connectPanel != null &&
					    this.connectPanel.IsConnect &&
					    this.connectPanel.EnabledConnect &&
					    CanPopInContainerRoute(this.newEntities)) 
					{
						DbEntities popInEntities = this.newEntities;
						PopInContainer(popInEntities, selectedPoint, orginalPoint, this.connectPanel.IsMatchSize);
					}
				}
			}

			// 基準点を表示する処理
			if (this.panel.ReproduceType != MultiReproducePanel.ReproduceTypes.OnPoint)
			{
				ValleLia.Primitives.Point marker = new ValleLia.Primitives.Point();
				marker.PenColor = 7;
				marker.PenPattern = 1;
				marker.PenWidth = 1;
				marker.Type = PointMark.Type.Cross;
				marker.Location = selPoint;
				rubberItem.Add(marker);
			}					
		
			// When an outside box exists, a cube matching it is drawn in the outside rubber and
			// also kept in rubberCube.
			if (!outsideBox.IsEmpty())
			{
				Cube rubberCube = new Cube();
				this.rubberCube = rubberCube;
				rubberCube.PenColor = 7;
				rubberCube.PenWidth = 1;
				rubberCube.PenPattern = 1;

				rubberCube.ShapeOfLower.Normal = outsideBox.Normal;
				rubberCube.ShapeOfLower.Vector = outsideBox.Vector;
				rubberCube.ShapeOfLower.Center = outsideBox.Center;
				rubberCube.ShapeOfLower.Width = outsideBox.Width;
				rubberCube.ShapeOfLower.Height = outsideBox.Height;
				rubberCube.Depth = outsideBox.Depth;

				this.rubberOutSideItem.Add(rubberCube);
			}
            GC.KeepAlive(this);
		}

		private void ReproduceEntityLine(Point selPoint, SelectedPoint selectedPoint, bool cubeDisp, bool flush)
		{			
			// Row spacing: with IsOnLineOver each step is the full base-to-target length,
			// otherwise the length split into NumX parts. Length 1000 and NumX 4 give cnt 5 and
			// spacing 250, so copies at 250, 500, 750 and 1000; IsOnLineOver gives 1000, 2000,
			// 3000 and 4000. A near-zero spacing makes no copies.
			Point vector = selPoint - this.basePointEntity;
			Point unit = vector.UnitVector();
			double len = selPoint.Distance(this.basePointEntity);
			double val = 0.0;
			int cnt = panel.NumX + 1;

			if (panel.IsOnLineOver)
			{
				val = len;
			}
			else
			{
                if (cnt > 1)
                {
                    val = len / (cnt - 1);
                }
            }

			if (Calc.IsNearZero(val))
			{
				cnt = 1;
				val = 0;
			}

			SelectedPoint snapedPoint = null;
			if (selectedPoint != null)
			{
				// One snapped point is reused, with only its Point replaced per copy, so every
				// copy keeps the pick's viewport and search entity.
				snapedPoint = new SelectedPoint();
				snapedPoint.Copy(selectedPoint);
			}

			// The loop starts at 1 because step 0 is the original itself.
			for (int i = 1; i < cnt; i++)
			{
				Point dragPoint = unit * (i * val);
				Point snapPoint = dragPoint + this.basePointEntity;
				if (snapedPoint != null)
				{
					snapedPoint.Point = snapPoint;
				}
				ReproduceEntityOne(snapPoint, snapedPoint, cubeDisp, flush);
			}
			
			// A dashed guide line from base to target marks the row.
			Line rubberLine = new Line();
			rubberLine.PenColor = 7;
			rubberLine.PenPattern = 2;
			rubberLine.PenWidth = 1;			
			rubberLine.Shape.S = this.basePointEntity;
			rubberLine.Shape.E = selPoint;
			rubberItem.Add(rubberLine);
            GC.KeepAlive(this);
        }
		
		private void ReproduceEntityRectangle(Point selPoint, bool cubeDisp, bool flush)
		{
			Point basePoint = this.basePointEntity;
			Point endPoint = selPoint;
			// When picking with VectorType 0 and a viewport, both corners are taken into
			// drawing-plane coordinates and given the same Z, so the grid has no depth and cntZ
			// falls to 1.
			if (this.viewport != null && panel.InputMode == false)
			{
				if (panel.VectorType == 0)
				{
					#region/* 座標系変換 */
					Point vect = this.viewport.DrawingPlaneVector;
					Matrix trans = Matrix.ToPlane(this.viewport.DrawingPlaneNormal, vect);
					basePoint *= trans;
					endPoint *= trans;
					basePoint.Z = endPoint.Z;
					#endregion
				}
			}
						
			double xLen = System.Math.Abs(basePoint.X - endPoint.X);
			double yLen = System.Math.Abs(basePoint.Y - endPoint.Y);
			double zLen = System.Math.Abs(basePoint.Z - endPoint.Z);

			double xVal = 0.0;
			double yVal = 0.0;
			double zVal = 0.0;			
			var cntX = panel.NumX + 1;
			var cntY = panel.NumY + 1;
			var cntZ = panel.NumZ + 1;

			// When picking, spacing is each extent divided by (count - 1), or the whole extent
			// with IsOnLineOver. In input mode the panel vector's components are the extents, with
			// Z ignored for VectorType 0. For example, an X extent of 600 with NumX 3 gives cntX 4
			// and spacing 200, so offsets of 0, 200, 400 and 600.
			if (panel.InputMode == false)
			{
				if (panel.IsOnLineOver)
				{
					xVal = xLen;
					yVal = yLen;
					zVal = zLen;
				}
				else
				{
					if (cntX > 1)
					{
						xVal = xLen / (cntX - 1);
					}
					if (cntY > 1)
					{
						yVal = yLen / (cntY - 1);
					}
					if (cntZ > 1)
					{
						zVal = zLen / (cntZ - 1);
					}
				}
			}
			else
			{
				var len = panel.Vector;
				xVal = System.Math.Abs(len.X);
				yVal = System.Math.Abs(len.Y);
				if (panel.VectorType == 0) 
				{
					zVal = 0;
				} 
				else 
				{
					zVal = System.Math.Abs(len.Z);
				}

				if (panel.IsOnLineOver == false)
				{
					if (cntX > 1)
					{
						xVal = xVal / (cntX - 1);
					}
					if (cntY > 1)
					{
						yVal = yVal / (cntY - 1);
					}
					if (cntZ > 1)
					{
						zVal = zVal / (cntZ - 1);
					}
				}
			}
				
			// A near-zero spacing collapses that axis to the original position alone.
			if (Calc.IsNearZero(xVal))
			{
				cntX = 1;
				xVal = 0;
			}
			
			if (Calc.IsNearZero(yVal))
			{
				cntY = 1;
				yVal = 0;
			}

			if (Calc.IsNearZero(zVal))
			{
				cntZ = 1;
				zVal = 0;
			}

			Point xVector = new Point();
			Point yVector = new Point();
			Point zVector = new Point();
			
			// Grid axes are the drawing-plane axes when there is a viewport and VectorType is not
			// 1, and world axes otherwise; each axis is flipped when the target lies on its
			// negative side, so the grid grows toward the target.
			if (this.viewport != null && panel.VectorType != 1)
			{
				xVector = this.viewport.DrawingPlaneVector;
				yVector = this.viewport.DrawingPlaneYVector;
				zVector = this.viewport.DrawingPlaneNormal;
			}
			else
			{
				xVector = Point.XVector;
				yVector = Point.YVector;
				zVector = Point.ZVector;
			}

			if (basePoint.X > endPoint.X)
			{
				xVector *= -1;
			}

			if (basePoint.Y > endPoint.Y)
			{
				yVector *= -1;
			}

			if (basePoint.Z > endPoint.Z)
			{
				zVector *= -1;
			}
		
			for (int x = 0; x < cntX; x++)
			{
				for (int y = 0; y < cntY; y++)
				{
					for (int z = 0; z < cntZ; z++)
					{
						// The (0,0,0) cell is the original and is skipped.
						if ((x != 0 || y != 0 || z != 0))
						{			
							Point dragPoint = this.basePointEntity;
							Point xOffset = xVector * (x * xVal);
							dragPoint += xOffset;
							Point yOffset = yVector * (y * yVal);
							dragPoint += yOffset;
							Point zOffset = zVector * (z * zVal);
							dragPoint += zOffset;

							ReproduceEntityOne(dragPoint, null, cubeDisp, flush);
						}
					}
				}
			}
			
			// The range is previewed as a dashed rectangle on the plane, or as a cube whose lower
			// face is pulled back half the depth along the normal, so that the cube is centred on
			// the midpoint of base and target.
			if (this.viewport != null && panel.VectorType != 1)
			{
				Rectangle rubberRectangle = new Rectangle();
				rubberRectangle.PenColor = 7;
				rubberRectangle.PenPattern = 2;
				rubberRectangle.PenWidth = 1;
				rubberRectangle.Shape.Normal = zVector;
				rubberRectangle.Shape.Vector = xVector;
				rubberRectangle.Shape.Width = xLen;
				rubberRectangle.Shape.Height = yLen;
				
				Point center = (this.basePointEntity + selPoint) * 0.5;
				rubberRectangle.Shape.Center = center;

				rubberItem.Add(rubberRectangle);
			}	

			else
			{
				Cube rubberCube = new Cube();
				rubberCube.PenColor = 7;
				rubberCube.PenPattern = 2;
				rubberCube.PenWidth = 1;
				rubberCube.ShapeOfLower.Normal = zVector;
				rubberCube.ShapeOfLower.Vector = xVector;
				rubberCube.ShapeOfLower.Width = xLen;
				rubberCube.ShapeOfLower.Height = yLen;				
				rubberCube.Depth = zLen;
				
				Point center = (this.basePointEntity + selPoint) * 0.5;
				rubberCube.ShapeOfLower.Center = center;
				Point offset = rubberCube.ShapeOfLower.Normal * (zLen * 0.5);
				rubberCube.ShapeOfLower.Center -= offset;

				rubberItem.Add(rubberCube);
			}		
            GC.KeepAlive(this);
        }
		
		private void RotateMatrixEntities(DbEntities entities, Point point, Viewport view)
		{
            Matrix m = Matrix.Identity;
            // Rotation applies only in OnPoint and only when cy differs from identity, compared by
            // string form; the copies turn about the given point.
            if (this.cy.ToString() != m.ToString() && 
				this.panel.ReproduceType == MultiReproducePanel.ReproduceTypes.OnPoint)
			{
				RotateArg arg = new RotateArg();
				arg.RotateMatrix = this.cy;
				arg.BasePoint = point;
				if (textLock)
				{
					arg.TextLock = true;
					arg.EnabledTextLockMatrix = true;
					if (view != null)
					{
						Matrix toPaperMatrix = view.ToPaperMatrix;
						arg.TextLockMatrix = toPaperMatrix;
					}
				}
				RotateEntities(entities, arg);			
			}
			else
			{
                GC.KeepAlive(this);
            }
		}
        #endregion

        #region/* ContextControl動作 */

		private void ContextControlClick(object sender, EventArgs e)
		{
			// The control's matrix becomes cy, and the preview is redrawn through the same paths
			// as a typed or moved update. During the start-point pick, basePointMode is set so
			// that the preview appears at once from the base point.
			Matrix m = this.contextControl.PlaneMatrix;
			this.cy = m;
			this.textLock = this.contextControl.TextLock;
			if (this.panel.InputMode)
			{
				OnPanelChanged(null, null);
			}
			else
			{
				if (this.SelectItem == this.selectStartPoint)
				{
					this.basePointMode = true;
					SetSelectItem();
					ReproduceEntity(null, true, false);
				}
				else
				{
					OnMovePoint(this.tempItemBak);
				}
			}

			// The control is then reset with cy and the orientation of the last cursor's viewport,
			// the command viewport, or world Z and X, in that order.
			Viewport view = null;
			if (this.tempItemBak != null)
			{
				view = this.tempItemBak.Viewport;
				if (view != null)
				{
					Point cVect = this.tempItemBak.Viewport.Normal;
					Point vVect = this.tempItemBak.Viewport.Vector;
					this.contextControl.SetMatrix(vVect, cVect, this.cy);
				}
				else if (this.viewport != null)
				{
					Point cVect = this.viewport.Normal;
					Point vVect = this.viewport.Vector;
					this.contextControl.SetMatrix(vVect, cVect, this.cy);
				}
				else
				{
					Point cVect = Point.ZVector;
					Point vVect = Point.XVector;
					this.contextControl.SetMatrix(vVect, cVect, this.cy);
				}
			}
			else if (this.viewport != null)
			{
				Point cVect = this.viewport.Normal;
				Point vVect = this.viewport.Vector;
				this.contextControl.SetMatrix(vVect, cVect, this.cy);
			}
			else
			{
				Point cVect = Point.ZVector;
				Point vVect = Point.XVector;
				this.contextControl.SetMatrix(vVect, cVect, this.cy);
			}
            GC.KeepAlive(this);
        }

		private void ContextCheckBoxChecked(object sender, EventArgs e)
		{
			// Only the text lock changes here; the preview is redrawn the same way as after a
			// rotation.
			this.textLock = this.contextControl.TextLock;
			if (this.panel.InputMode)
			{
				OnPanelChanged(null, null);
			}
			else
			{
				if (this.SelectItem == this.selectStartPoint)
				{
					this.basePointMode = true;
					SetSelectItem();
					ReproduceEntity(null, true, false);
				}
				else
				{
					OnMovePoint(this.tempItemBak);
				}
			}
		}

		void ContextRotateByLineClick(object sender, EventArgs e)
		{
			// The key names the spuit; the picked line comes back through OnSpuitedLine.
			StartSpuitLine("Command.MultiReproduce.SpuitLine");
		}
        #endregion

        #region/* キャンバットボタン動作 */
		private bool IsContextAxis()
		{
			// Returns false as soon as any selected entity is an ElectricWire, and true when none
			// is or when there is no selection.
			if(this.selectEntity!=null)
			{
				DbEntities selected = this.selectEntity.GetEntities();
				if (selected != null)
				{
					Dictionary<uint, DbEntity>.ValueCollection list = selected.Values;
					foreach( DbEntity entity in list )
	                {
	                    if (entity is ElectricWire)
	                    {
	                        GC.KeepAlive(this);
	                        return false;
	                    }
	                }
				}
            }
			return true;
		}
        #endregion

        /// <summary>
        /// The selected entities to reproduce: a single line stands for its double-line entities
        /// in the viewport of the pick, fixtures of a selected wall and the beam penetration areas
        /// linked to the entities go with them.
        /// </summary>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            DbEntities items = new DbEntities();
            foreach (SelectedEntity item in selectEntity.Items)
            {
                // The type match is exact, so only a SingleLine itself is replaced by the IDs it
                // holds for the pick's viewport; IDs that FindEntity cannot resolve are skipped.
                if (item.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> ids = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
                    if (ids == null)
                    {
                        continue;
                    }
                    foreach (uint id in ids)
                    {
                        DbEntity entity = FindEntity(id);
                        if (entity != null && !items.Contains(id))
                        {
                            items.Add(entity);
                        }
                    }
                }
                else if (!items.Contains(item.Entity.ID))
                {
                    items.Add(item.Entity);
                }
            }
            // Fixtures are gathered first and added after the loop, because items is being
            // enumerated; the ID list keeps a fixture shared by two walls from being added twice.
            List<uint> fixtureIDs = new List<uint>();
            foreach (DbEntity entity in items.Values)
            {
                ValleLia.Entities.Architecture.AWall wall = entity as ValleLia.Entities.Architecture.AWall;
                DbEntities fixtures = wall != null ? wall.GetFixtureEntities() : null;
                if (fixtures == null)
                {
                    continue;
                }
                foreach (DbEntity fixture in fixtures.Values)
                {
                    if (!items.Contains(fixture.ID) && !fixtureIDs.Contains(fixture.ID))
                    {
                        fixtureIDs.Add(fixture.ID);
                    }
                }
            }
            foreach (uint id in fixtureIDs)
            {
                items.Add(FindEntity(id));
            }
            // Beam penetration areas linked to any gathered entity are added last, so fixtures'
            // links are included too.
            this.AddLinkedEntitiesByType(items, typeof(ValleLia.Entities.Architecture.BeamPenetrationArea));
            return items;
        }
    }
}
