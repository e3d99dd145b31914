/*
 * Handles mouse movement, deferred left and right clicks, and context menus for the shading panel.
 * A press arms a click timer, and moving more than 5 pixels from mouseDownLocation cancels it.
 * When the timer fires, LeftButtonClicked or RightButtonClicked picks a behaviour from markupMode
 * and the panel mode flags (move entity, measure, select entity, select). Most of these paths read
 * the shared searchCrossPointInfo hit and the document's cut-plane list. Context menus open at the
 * press point in screen coordinates and are wired to handlers here. Those handlers either change
 * shadingDocument or send "|"-separated command strings to the main form.
 */
namespace ValleLia.Shading
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using ValleLia.Drawing;
	using ValleLia.Forms;
	using ValleLia.Math;
	using ValleLia.Tools;
	using Rectangle = System.Drawing.Rectangle;
	using Application = ValleLia.Application;

	/// <summary>
	/// Shading パネルイベント定義部
	/// </summary>
	public partial class ShadingPanel
	{
		/// <summary>
		/// マウス移動時の制御
		/// </summary>
		/// <param name="e">マウスイベントデータ</param>
		protected void OnNormalMouseMove(MouseEventArgs e)
		{
			// The hide timer is stopped on every move and restarted further down only when no
			// button action is active, so HideCutPlaneIcon runs only after the cursor stops moving
			// for the timer's interval.
			this.hideCutPlaneIconTimer.Stop();

			//	マウスカーソル位置(按下状態)にある断面カットのインデックスを取得
			if (this.ShadingForm.MarkupPanel.ViewPointChange || (this.MarkupItems == null))
			{
				// Hover detection runs only with no button held, so dragging across a cut plane
				// does not change which plane is highlighted.
				if (e.Button == MouseButtons.None)
				{
					var loc = e.Location;
					var index = this.FindCutPlane(loc, false);
					// The panel repaints only when the hovered plane changes, for example once
					// when the cursor leaves plane 2 and the index becomes negative.
					if (this.selectCutPlaneIndex != index)
					{
						this.selectCutPlaneIndex = index;

						if (index >= 0)
						{
							// The hovered plane's point and normal are cached; when the index goes
							// negative the old values are left in place.
							this.selectCutPlanePoint = this.shadingDocument.CutPlanes[index].Point;
							this.selectCutPlaneNormal = this.shadingDocument.CutPlanes[index].Normal;
						}
							
						this.InvalidateAndRedraw();
					}
				}
			}

			//	左ダウン時間内
			if ((this.leftButtonClickedTimer.Enabled == true) || (this.leftButtonClicked == true))
			{
				//	移動最大 5dot
				if (Math.Abs(this.mouseDownLocation.X - e.Location.X) > 5 || (Math.Abs(this.mouseDownLocation.Y - e.Location.Y) > 5))
				{
					// Stopping the timer keeps LeftButtonClicked from firing, and clearing the
					// flag covers a timer that already ran, so the press becomes a drag. For a
					// press at (100,100), moving to (106,100) gives |dx| = 6 > 5 and cancels the
					// click, while (105,100) keeps it.
					this.leftButtonClickedTimer.Stop();
					this.leftButtonClicked = false;
					this.UpdateMouseCursor();

					switch (this.markupMode)
					{
						case MarkupMode.Spuit:
						case MarkupMode.SelectEntities:
							// In spuit and select-entities markup modes the pending pick is
							// dropped, so a drag does not leave a stale selection to be applied
							// later.
							this.selectInfo = null;
							this.InvalidateAndRedraw();
							break;
					}
				}
			}

			//	右ダウン時間内
			if ((this.rightButtonClickedTimer.Enabled == true) || (this.rightButtonClicked == true))
			{
				//	移動最大 5dot
				if (Math.Abs(this.mouseDownLocation.X - e.Location.X) > 5 || (Math.Abs(this.mouseDownLocation.Y - e.Location.Y) > 5))
				{
					// The same 5-pixel rule applies to the right button, so a right drag never
					// reaches RightButtonClicked and opens no context menu.
					this.rightButtonClickedTimer.Stop();
					this.rightButtonClicked = false;
					this.UpdateMouseCursor();
				}
			}

			//	視点ロック中は無効
			if (this.LockedViewByMarkup)
				return;

			//	挙動中ではない
			if ((this.ActionType != ActionTypes.MouseLDown) && (this.ActionType != ActionTypes.MouseMDown) && (this.ActionType != ActionTypes.MouseRDown))
			{
				// With no button action in progress, the hide timer is rearmed; HideCutPlaneIcon
				// will hide the icons once movement stops, unless a plane is hovered.
				this.hideCutPlaneIconTimer.Start();

				//	断面カットアイコン表示
				if (this.showCutPlaneIcon == false)
				{
					// The icons are shown only when at least one cut plane exists.
					if (this.ShadingDocument.CutPlanes.Count > 0)
					{
						this.showCutPlaneIcon = true;
						this.InvalidateAndRedraw();
					}
				}
			}
            else
			{
				//	断面カットアイコン非表示
				if ((this.selectCutPlaneIndex < 0) && (this.ShadingForm.MarkupPanel.ViewPointChange == false))
				{
					// During a button action the icons are hidden unless a plane is hovered or the
					// markup panel is in view-point change.
					this.showCutPlaneIcon = false;
					this.InvalidateAndRedraw(false);
				}

				// The drag itself is handed to MouseMoveEvent, after the icon state has been
				// settled.
				this.MouseMoveEvent(e.Location);
			}
		}

		/// <summary>
		/// 左ボタンタイマークリックイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">イベント</param>
		protected void LeftButtonClicked(object sender, EventArgs e)
		{
			// The timer is stopped first so each press produces at most one click.
			this.leftButtonClickedTimer.Stop();

			// A false flag means the press was cancelled by movement, so only the cursor is
			// refreshed.
			if (this.leftButtonClicked == false)
			{
				this.UpdateMouseCursor();
				return;
			}

			// The flag is cleared before dispatch so a later tick cannot repeat the same click.
			this.leftButtonClicked = false;

			switch (this.markupMode)
			{
				//	マークアップなし
				case MarkupMode.None:

					// In move-entity mode a left click does nothing in this branch.
					if (this.MoveEntityMode == false)
					{
						//	計測モード
						if (this.MeasureMode == true)
						{
							// Only a hit on an entity or on infinite points can serve as a
							// measurement point; a miss is ignored.
							if ((this.searchCrossPointInfo != null) && (this.searchCrossPointInfo.IsEntity == true || this.searchCrossPointInfo.IsInfiPoints == true))
							{
								// With a base point set and one-point mode off, the click adds a
								// measurement item. Otherwise (no base yet, or one-point mode on)
								// the click sets the base point again.
								if ((this.shadingDocument.MeasureBasePoints != null) && (Application.ShadingSettings.MeasureOnePointMode == false))
								{
									if (this.shadingDocument.AddMeasureItem(this.searchCrossPointInfo) == true)
									{
										// The click position and a key are stored for
										// MeasureProcessKeyInMouseDown: Back if the measurement
										// cannot advance further, otherwise Space. A later tap
										// near this point then acts as that key.
										this.measureProcessKeyPointInMouseDown = this.mouseDownLocation;
										this.measureProcessKeyInMouseDown = this.shadingDocument.IsEndProcessNextOfMeasure() ? Keys.Back : Keys.Space;
										this.InvalidateAndRedraw();
									}
								}
								else
								{
									this.shadingDocument.SetMeasureBasePoints(this.searchCrossPointInfo);
									this.InvalidateAndRedraw();

									// SetMeasureBasePoints can leave the base points null, and in
									// that case no tap target is armed.
									if (this.shadingDocument.MeasureBasePoints != null)
									{
										this.measureProcessKeyPointInMouseDown = this.mouseDownLocation;
										this.measureProcessKeyInMouseDown = this.shadingDocument.IsEndProcessNextOfMeasure() ? Keys.Back : Keys.Space;
									}
								}

								// The cursor is refreshed because the measurement state may have
								// changed.
								this.UpdateMouseCursor();
							}
						}
						else
						//	図形選択モード
						if (this.SelectEntityMode == true)
						{
							//	対象図形
							if (this.searchCrossPointInfo != null && this.searchCrossPointInfo.IsEntity == true)
							{
								//	同時選択モードか
								if (Application.ModifierKeys.Shift == true)
								{
									//	選択図形リストに含まれている場合は削除
									if (this.selectEntityKeys.Contains(this.searchCrossPointInfo.ExternalID, this.searchCrossPointInfo.EntityID) == true)
										this.selectEntityKeys.Remove(this.searchCrossPointInfo.ExternalID, this.searchCrossPointInfo.EntityID);
								}
								else
								{
									//	選択図形リストに含まれていない場合は追加
									if (this.selectEntityKeys.Contains(this.searchCrossPointInfo.ExternalID, this.searchCrossPointInfo.EntityID) == false)
										this.selectEntityKeys.Add(this.searchCrossPointInfo.ExternalID, this.searchCrossPointInfo.EntityID);
								}
							}

							//	再描画
							this.InvalidateAndRedraw();
						}
						else
						//	図形選択モード(Operationコマンド呼び出しで作画パネルに図形選択を行う)
						if (this.SelectMode == true)
						{
							// Select mode does not pick locally; the hit is forwarded to the main
							// form as a command.
							this.LeftButtonClickedInSelectMode();
						}
					}
					break;

				//	マークアップモードの場合
				default:

					//	視点変更中の図形選択モード
					if ((this.ShadingForm.MarkupPanel.ViewPointChange == true) && (this.EnableSelectMode == true) && (this.SelectMode == true))
					{
						// While the view point is changing, select mode takes precedence over
						// markup input, provided it is both enabled and on.
						this.LeftButtonClickedInSelectMode();
					}
					else
					{
						this.LeftButtonClickedInMarkupMode();
					}
					break;
			}
		}

		/// <summary>
		/// 左ボタンタイマークリック時の制御(マークアップモード)
		/// </summary>
		protected void LeftButtonClickedInMarkupMode()
		{
			//	線入力モード、文字入力モードの場合
			switch (this.markupMode)
			{
				//	スポイトモード
				case MarkupMode.Spuit:

					// Spuit needs a pick in selectInfo. The picked text goes to the markup panel,
					// and a markup is then placed at the pick's screen position.
					if (this.selectInfo != null)
					{
						// The cross point is copied before selectInfo is cleared below, because
						// the placement step still needs it.
						var crossPoint = this.selectInfo.CrossPoint;
						var text = this.selectInfoText;

						this.ShadingForm.MarkupPanel.SetMarkupText(text);

						//	選択情報クリア
						if (this.selectInfo != null)
						{
							this.selectInfo = null;

							//	再描画
							this.InvalidateAndRedraw();
						}

						//	マークアップ貼り付け
                        var point = this.ModelToScreen(crossPoint);
                        // The model point is projected to screen pixels and then converted to
                        // markup coordinates relative to the current panel size.
                        var loc = MarkupItem.PointToMarkup(point, this.Size);

                        // LineText markups are placed through MarkupItemMouseDown; every other
                        // mode goes through MarkupItemMouseMove.
                        if (this.markupMode == MarkupMode.LineText)
						{
							this.MarkupItemMouseDown(loc);
						}
						else
						{
							this.MarkupItemMouseMove(loc);
						}
					}
					this.UpdateMouseCursor();
					break;

				case MarkupMode.Measure:
					{
						// Once the measure markup can be entered, further clicks are ignored, so
						// no points are added past that stage.
						if (this.IsEnableEnterMarkupItem() == false)
						{
							//	計測基点始点がない
							if ((this.searchCrossPointInfo != null) && (this.searchCrossPointInfo.IsEntity == true || this.searchCrossPointInfo.IsInfiPoints == true))
							{
								// The first valid click sets the base point; later clicks add
								// measurement segments.
								if (this.shadingDocument.MeasureBasePoints == null)
								{
									this.shadingDocument.SetMeasureBasePoints(this.searchCrossPointInfo);
									this.InvalidateAndRedraw();

									if (this.shadingDocument.MeasureBasePoints != null)
									{
										this.measureProcessKeyPointInMouseDown = this.mouseDownLocation;
										this.measureProcessKeyInMouseDown = this.shadingDocument.IsEndProcessNextOfMeasure() ? Keys.Back : Keys.Space;
									}
								}
								else
								//	線分追加
								if (this.shadingDocument.AddMeasureItem(this.searchCrossPointInfo) == true)
								{
									//	SimpleTransToolの場合
									if (this.leftButtonTimerStartIsLegacyEvent == true)
									{
										// When the timer was started by a legacy event, a
										// successful add enters the markup at once. Otherwise the
										// Back/Space tap target is armed, as in the non-markup
										// measure path.
										this.EnterMarkupItem();
									}
									else
									{
										//	Surface3などの場合
										this.measureProcessKeyPointInMouseDown = this.mouseDownLocation;
										this.measureProcessKeyInMouseDown = this.shadingDocument.IsEndProcessNextOfMeasure() ? Keys.Back : Keys.Space;
										this.InvalidateAndRedraw();
									}
								}
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// 左ボタンタイマークリック時の制御(図形選択モード)
		/// </summary>
		protected void LeftButtonClickedInSelectMode()
		{
			//	対象図形
            if (this.searchCrossPointInfo != null && this.searchCrossPointInfo.IsEntity)
			{
				var externalId = this.searchCrossPointInfo.ExternalID;
				var entityId = this.searchCrossPointInfo.EntityID;

				// The command payload is "externalId,entityId,crossPoint" after a "|", for example
				// "Cmd.Operation.SelectFromShadingPanel|12,345," followed by the point's ToString
				// text.
				Application.MainForm.OnCommand("Cmd.Operation.SelectFromShadingPanel" + "|" + externalId.ToString() + "," + entityId.ToString() + "," + this.searchCrossPointInfo.CrossPoint.ToString());
			}
			else
			{
				// A miss still sends the command, with the ids "0,0", so the receiver is told that
				// nothing was hit.
				Application.MainForm.OnCommand("Cmd.Operation.SelectFromShadingPanel" + "|" + "0,0");
			}

			this.InvalidateAndRedraw();
		}

		/// <summary>
		/// 右ボタンタイマークリックイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">イベント</param>
		protected void RightButtonClicked(object sender, EventArgs e)
		{
			// As on the left button, the timer is stopped first, and a cleared flag means a drag
			// cancelled the click.
			this.rightButtonClickedTimer.Stop();

			if (this.rightButtonClicked == false)
			{
				this.UpdateMouseCursor();
				return;
			}

			//	非表示の場合は、起動要求を行う
			if (this.showCutPlaneIcon == false)
			{
				// A right click also brings back hidden cut-plane icons when planes exist, and
				// this happens before the view-lock check.
				if (this.ShadingDocument.CutPlanes.Count > 0)
				{
					this.showCutPlaneIcon = true;
					this.InvalidateAndRedraw();
				}
			}

			// The flag is cleared before the lock check, so a locked view still consumes the
			// click.
			this.rightButtonClicked = false;

			//	視点ロック中は無効
			if (this.LockedViewByMarkup == true)
				return;

			//	挙動せずポップアップメニューを表示する
			this.ActionType = ActionTypes.None;

			//	編集断面アイコンのある場合
			if (this.editCutPlaneIndex >= 0)
			{
				// An edit cut-plane icon under the press takes precedence over every mode-specific
				// menu.
				this.ShowEditCutPlaneContextMenu();
				return;
			}

			//	マークアップモードの場合
			if (this.markupMode != MarkupMode.None)
			{
				//	視点変更中
				if ((this.ShadingForm.MarkupPanel.ViewPointChange == true))
				{
					//	図形選択モード時
					if (this.EnableSelectMode == true)
					{
						// If select mode is enabled but off, no menu is returned here, and control
						// falls through to the markup menus below.
						if (this.SelectMode == true)
						{
							this.ShowSelectContextMenu(true);
							return;
						}
					}
					else
					//	図形移動モード
					if (this.MoveEntityMode == true)
					{
						// Move-entity mode is checked only when select mode is not enabled.
						this.ShowMoveEntityContextMenu();
						return;
					}
				}

				// With a hit under the cursor, the entity-aware markup menu opens; otherwise the
				// command menu opens at the press point.
				if (this.searchCrossPointInfo != null)
				{
					this.ShowMarkupContextMenu();
				}
				else
				{
					this.ShowMarkupContextMenuOfCommand(this.mouseDownLocation);
				}
				return;
			}

			//	図形移動モードの場合
			if (this.MoveEntityMode == true)
			{
				// Outside markup, the menu is chosen in this order: move entity, measure, select
				// entity, select, then the normal menu.
				this.ShowMoveEntityContextMenu();

			}
		else
			//	計測モードの場合
			if (this.MeasureMode == true)
			{
				this.ShowMeasureContextMenu();
			}
			else
			//	図形選択モードのの場合
			if (this.SelectEntityMode == true)
			{
				this.ShowSelectEntityContextMenu();
			}
			else
			//	図形選択モードのの場合(Operationコマンド呼び出しで作画パネルに図形選択を行う)
			if (this.SelectMode == true)
			{
				this.ShowSelectContextMenu(false);
			}
			else
			{
				//	コンテキストメニュー表示(図形選択あり、断面カットあり)
				if (this.searchCrossPointInfo != null || this.shadingDocument.CutPlanes.Count > 0)
				{
					// The normal menu appears only if something was hit or cut planes exist;
					// otherwise no menu opens.
					this.ShowNormalContextMenu();
				}
				else
				{
					//	コンテキストメニュー表示なし
					GC.KeepAlive(this);
				}
			}
		}
		
		/// <summary>
		/// 編集断面コンテキストメニュー表示
		/// </summary>
		protected void ShowEditCutPlaneContextMenu()
		{
			// The cut-plane menu is placed at the press point in screen coordinates and moved into
			// the working area by BoundsInWorkingArea. Handlers are attached before it is shown.
			var contextMenu = new ShadingPanelCutPlaneContextMenu();

			//	スクリーン位置
			var bounds = contextMenu.Bounds;
			var location = this.PointToScreen(this.mouseDownLocation);

			bounds.Location = location;

			// Clamping keeps the menu on screen when the press is near a screen edge.
			bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(bounds);

			contextMenu.Bounds = bounds;

			contextMenu.LayerButtonClick += new EventHandler(this.ContextMenu_CutLayerButtonClick);
			contextMenu.DeleteButtonClick += new EventHandler(this.ContextMenu_CutDeleteButtonClick);
			contextMenu.DeleteAllButtonClick += new EventHandler(this.ContextMenu_CutDeleteAllButtonClick);
			// Closed is hooked as well, so ContextMenu_Closed can run after this menu closes.
			contextMenu.Closed += new EventHandler(this.ContextMenu_Closed);

			contextMenu.Show(this);
		}

		/// <summary>
		/// コンテキストメニュー表示
		/// </summary>
		protected void ShowMarkupContextMenu()
		{
			var contextMenu = new ShadingPanelContextMenu();

			//	按下カーソル位置・選択範囲に存在する図形の対象判定
			if (this.SetEntityTo(contextMenu) == true)
			{
				var searchCrossPointInfo = this.searchCrossPointInfo;

				// When SetEntityTo finds an entity, it is also selected in the underlying document
				// while the menu is open.
				this.ShadingDocument.Document.SelectEntity(searchCrossPointInfo.ExternalID, searchCrossPointInfo.EntityID);
			}

			//	計測モードでの場合
			if ((this.markupMode == MarkupMode.Measure) || (this.markupMode == MarkupMode.SelectEntities))
			{
				//	Operation
				contextMenu.SetOperationButtons(true, true, true, false);

				//	入力モード時の移動可能判定
				contextMenu.EnabledEnterButton = this.IsEnableEnterMarkupItem();
				// Back is enabled from the markup state, so an empty item cannot be stepped back.
				contextMenu.EnabledBackButton = this.IsEnableBackMarkupItem();

				contextMenu.EnterButtonClick += new EventHandler(this.ClickMarkupContextMenuOfEnter);
				contextMenu.BackButtonClick += new EventHandler(this.ClickMarkupContextMenuOfBack);
				// Measure and select-entities markups get all three handlers: Enter, Back and End.
				contextMenu.EndButtonClick += new EventHandler(this.ClickMarkupContextMenuOfEnd);
			}
			else
			if (this.markupMode == MarkupMode.Spuit)
			{
				//	Setting
				contextMenu.SetOperationButtons(false, true, true, false);

				//	入力モード時の移動可能判定
				contextMenu.EnabledBackButton = this.IsEnableBackMarkupItem();

				// Spuit has no Enter handler, only Back and End.
				contextMenu.BackButtonClick += new EventHandler(this.ClickMarkupContextMenuOfBack);

				contextMenu.EndButtonClick += new EventHandler(this.ClickMarkupContextMenuOfEnd);
			}
			else
			//	マークアップモードの場合
			if (this.ShadingForm.MarkupPanel.ViewPointChange == true)
			{
				//	Wait
				contextMenu.SetOperationButtons(true, false, true, false);

				//	入力確定ボタン
				contextMenu.EnabledEnterButton = true;
				// During a view-point change, Enter is always enabled and confirms the view
				// change, not a markup item.
				contextMenu.EnterButtonClick += new EventHandler(this.ClickViewChangeContextMenuOfEnter);

				//	入力モード時の移動可能判定
				contextMenu.EnabledBackButton = this.IsEnableBackMarkupItem();

				contextMenu.EndButtonClick += new EventHandler(this.ClickMarkupContextMenuOfEnd);
			}
			else
			{
				//	何もしない
				contextMenu.SetOperationButtons(false, false, false, false);
			}

			//	メニュー位置
			var location = this.PointToScreen(this.mouseDownLocation);
			// UpdateBounds receives the screen position of the original press, not the current
			// cursor position.
			contextMenu.UpdateBounds(location);
			contextMenu.Show(this);
		}

		/// <summary>
		/// コンテキストメニュー表示 (図形移動モード)
		/// </summary>
		protected void ShowMoveEntityContextMenu()
		{
			var contextMenu = new ShadingPanelContextMenu();

			//	図形移動メニュー設定
			contextMenu.SetMoveEntityMode();

			//	断面カットメニュー設定
			this.SetCutPlanesTo(contextMenu);

			//	Operation
			contextMenu.SetOperationButtons(true, true, true, false);

			// Back is enabled only while the move manager holds at least one move that Cancel can
			// undo.
			contextMenu.EnabledBackButton = (this.moveEntityManager.IsEmpty == false);

			contextMenu.EnterButtonClick += new EventHandler(this.ContextMenu_EnterButtonClick);
			contextMenu.BackButtonClick += new EventHandler(this.ContextMenu_BackButtonClick);
			contextMenu.EndButtonClick += new EventHandler(this.ContextMenu_EndButtonClick);

			//	メニュー位置
			var location = this.PointToScreen(this.mouseDownLocation);
			contextMenu.UpdateBounds(location);
			contextMenu.Show(this);
		}

		/// <summary>
		/// コンテキストメニュー表示 (計測モード)
		/// </summary>
		protected void ShowMeasureContextMenu()
		{
			var contextMenu = new ShadingPanelContextMenu();

			//	按下カーソル位置・選択範囲に存在する図形の対象判定
			if (this.SetEntityTo(contextMenu) == true)
			{
				var searchCrossPointInfo = this.searchCrossPointInfo;
				var externalId = searchCrossPointInfo.ExternalID;
				var entityId = searchCrossPointInfo.EntityID;

				// The hit entity is selected in the document, and listeners are told that a menu
				// is opening for it.
				this.ShadingDocument.Document.SelectEntity(externalId, entityId);

				//	コンテキストメニュー表示通知
				this.raise_PanelContextMenuShow(this.searchCrossPointInfo, null);
			}
			else
			//	断面カットメニュー設定
			{
				// Cut-plane entries are added only when no entity was hit.
				this.SetCutPlanesTo(contextMenu);
			}

			//	Operation
			contextMenu.SetOperationButtons(false, true, true, true);
			// Back availability comes from the measurement's own process state.
			contextMenu.EnabledBackButton = this.shadingDocument.IsEnableProcessBackOfMeasure();

			contextMenu.BackButtonClick += new EventHandler(this.ContextMenu_BackButtonClick);
			contextMenu.EndButtonClick += new EventHandler(this.ContextMenu_EndButtonClick);

			//	メニュー位置
			var location = this.PointToScreen(this.mouseDownLocation);
			contextMenu.UpdateBounds(location);
			contextMenu.Show(this);
		}

		/// <summary>
		/// コンテキストメニュー表示 (図形選択モード)
		/// </summary>
		protected void ShowSelectEntityContextMenu()
		{
			var contextMenu = new ShadingPanelContextMenu();

			// Select-entity mode uses the none layout, plus cut-plane entries and operation
			// buttons.
			contextMenu.SetNoneMode();

			//	断面カットメニュー設定
			this.SetCutPlanesTo(contextMenu);

			//	Operation
			contextMenu.SetOperationButtons(true, true, true, false);

			contextMenu.EnterButtonClick += new EventHandler(this.ContextMenu_EnterButtonClick);
			contextMenu.BackButtonClick += new EventHandler(this.ContextMenu_BackButtonClick);
			contextMenu.EndButtonClick += new EventHandler(this.ContextMenu_EndButtonClick);

			//	メニュー位置
			var location = this.PointToScreen(this.mouseDownLocation);
			contextMenu.UpdateBounds(location);
			contextMenu.Show(this);
		}

		/// <summary>
		/// 図形選択コンテキストメニュー表示
		/// </summary>
		/// <param name="markupMode">マークアップモード中か</param>
		protected void ShowSelectContextMenu(bool markupMode)
		{
			var contextMenu = new ShadingPanelContextMenu();

			contextMenu.SetSelectMode();

			//	選択要素設定ボタン
			contextMenu.PropertyButtonClick += new EventHandler(this.ContextMenu_SelectPropertyButtonClick);

			//	断面カットメニュー設定
			this.SetCutPlanesTo(contextMenu);

			//	Back可能か
			var commandStatus = new CommandStatus();
			//	Clear可能か
			var commandStatus2 = new CommandStatus();

			// Button states are not kept here; each menu asks the main form whether Back and Clear
			// can currently run.
			Application.MainForm.OnCommandStatus("Cmd.Operation.Back", commandStatus);
			Application.MainForm.OnCommandStatus("Cmd.Operation.Clear", commandStatus2);

			//	Operation
			contextMenu.SetOperationButtons(false, true, true, false);
			contextMenu.EnabledPropertyButton = commandStatus.Enabled;
			// The Back command's status drives both the property button and the Back button.
			contextMenu.EnabledBackButton = commandStatus.Enabled;

			contextMenu.BackButtonClick += new EventHandler(this.ContextMenu_BackButtonClick);

			//	選択図形有無ははじめのNextで判定する
			if (commandStatus2.Enabled == true)
			{
				// When Clear is possible in markup mode, a separate clear button is shown, and End
				// both clears and ends the markup; handlers run in the order they were subscribed.
				// Outside markup, End only clears.
				if (markupMode == true)
				{
					contextMenu.ShowClearSelectButton(true);
					contextMenu.ClearSelectButtonClick += new EventHandler(this.ContextMenu_ClearButtonClick);

					contextMenu.EndButtonClick += new EventHandler(this.ContextMenu_ClearButtonClick);
					contextMenu.EndButtonClick += new EventHandler(this.ClickMarkupContextMenuOfEnd);
				}
				else
				{
					contextMenu.EndButtonClick += new EventHandler(this.ContextMenu_ClearButtonClick);
					// The End button is relabelled with the deselect caption and an ESC hint, to
					// match its clearing role.
					contextMenu.EndButtonText = "選択の解除" + " (ESC)";
				}
			}
			else
			{
				// When nothing can be cleared, End leaves select mode, and in markup mode it also
				// ends the markup.
				contextMenu.EndButtonClick += new EventHandler(this.ContextMenu_EndButtonClick);
				if (markupMode == true)
				{
					contextMenu.EndButtonClick += new EventHandler(this.ClickMarkupContextMenuOfEnd);
				}
			}

			//	メニュー位置
			var location = this.PointToScreen(this.mouseDownLocation);
			contextMenu.UpdateBounds(location);
			contextMenu.Show(this);
		}

		/// <summary>
		/// コンテキストメニュー表示
		/// </summary>
		protected void ShowNormalContextMenu()
		{
			var contextMenu = new ShadingPanelContextMenu();

			//	按下カーソル位置・選択範囲に存在する図形の対象判定
			if (this.SetEntityTo(contextMenu) == true)
			{
				var searchCrossPointInfo = this.searchCrossPointInfo;
				var externalId = searchCrossPointInfo.ExternalID;
				var entityId = searchCrossPointInfo.EntityID;

				this.ShadingDocument.Document.SelectEntity(externalId, entityId);

				//	コンテキストメニュー表示通知
				this.raise_PanelContextMenuShow(this.searchCrossPointInfo, null);
			}
			else
			//	断面カットメニュー設定
			{
				// As in the measure menu, cut-plane entries appear only when no entity was hit.
				this.SetCutPlanesTo(contextMenu);
			}

			//	Operation
			contextMenu.SetOperationButtons(false, false, false, false);

			//	メニュー位置
			var location = this.PointToScreen(this.mouseDownLocation);
			contextMenu.UpdateBounds(location);
			contextMenu.Show(this);
		}

		/// <summary>
		/// 断面カットコンテキストメニュー設定
		/// </summary>
		/// <param name="contextMenu">ポップアップメニュー</param>
		protected void SetCutPlanesTo(ShadingPanelContextMenu contextMenu)
		{
			//	断面カットリスト
			contextMenu.SetCutPlanes(this.shadingDocument.CutPlanes);

			//	コントロールコンテキストメニューイベント登録
			contextMenu.SelectCutIndexChanged += new EventHandler(this.ContextMenu_SelectCutIndexChanged);
			// Selecting, toggling layers on and deleting a single cut plane are routed to the same
			// handlers used by the edit cut-plane menu.
			contextMenu.SelectCutButtonClick += new EventHandler(this.ContextMenu_SelectCutButtonClick);
			contextMenu.SelectCutLayerButtonClick += new EventHandler(this.ContextMenu_CutLayerButtonClick);
			contextMenu.SelectCutDeleteButtonClick += new EventHandler(this.ContextMenu_CutDeleteButtonClick);

			contextMenu.CutDeleteAllButtonClick += new EventHandler(this.ContextMenu_CutDeleteAllButtonClick);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形コンテキストメニュー設定
		/// </summary>
		/// <param name="contextMenu">ポップアップメニュー</param>
		/// <returns>図形有無</returns>
		protected bool SetEntityTo(ShadingPanelContextMenu contextMenu)
		{
			// This method returns true and fills the menu only when the hit resolves to a shading
			// entity that carries an Entity object.
			ShadingEntity shadingEntity = null;

			//	選択情報
			if (this.searchCrossPointInfo != null)
			{
				if (this.searchCrossPointInfo.IsEntity == true)
				{
					var searchCrossPointInfo = this.searchCrossPointInfo;
					var externalId = searchCrossPointInfo.ExternalID;
					var entityId = searchCrossPointInfo.EntityID;

					// The lookup uses both the external id and the entity id.
					shadingEntity = this.ShadingDocument.FindShadingEntity(externalId, entityId);
				}
			}

			if (shadingEntity != null)
			{
				var entity = shadingEntity.Entity;

				// If the shading entity exists but its Entity is null, the menu falls back to
				// no-entity mode.
				if (entity != null)
				{
					contextMenu.SetEntityMode(this.ShadingDocument.Document, entity);

					//	断面カットが設定されている場合
					contextMenu.EnabledCutDeleteAllButton = this.shadingDocument.CutPlanes.Count > 0;

					contextMenu.MoveButtonClick += new EventHandler(this.ContextMenu_MoveButtonClick);
					contextMenu.PropertyButtonClick += new EventHandler(this.ContextMenu_PropertyButtonClick);
					contextMenu.ViewButtonClick += new EventHandler(this.ContextMenu_ViewButtonClick);
					contextMenu.HyperLinkSettingButtonClick += new EventHandler(this.ContextMenu_HyperLinkSettingButtonClick);

					contextMenu.CutButtonClick += new EventHandler(this.ContextMenu_CutButtonClick);
					contextMenu.AllCutButtonClick += new EventHandler(this.ContextMenu_AllCutButtonClick);
					contextMenu.LayerCutButtonClick += new EventHandler(this.ContextMenu_LayerCutButtonClick);
					contextMenu.CutDeleteAllButtonClick += new EventHandler(this.ContextMenu_CutDeleteAllButtonClick);

					contextMenu.ColorChanged += new EventHandler(this.ContextMenu_ColorChanged);
					contextMenu.OpacityChanged += new EventHandler(this.ContextMenu_OpacityChanged);
					contextMenu.Closed += new EventHandler(this.ContextMenu_Closed);

					//	図形選択情報
					this.showSearchCrossPointInfo = true;
					this.InvalidateAndRedraw();

					return true;
				}
			}

			// No-entity mode is set on every path that finds no usable entity.
			contextMenu.SetNoEntityMode();

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// インフィニットポイント完全描画タイマーイベント
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベント</param>
		protected void InfiPointsCompleteDraw(object sender, EventArgs e)
		{
			// This is a one-shot timer that triggers a single repaint after infinite points are
			// drawn.
			this.infiPointsCompleteDrawTimer.Stop();

			//	再描画
			this.InvalidateAndRedraw();
		}

		/// <summary>
		/// 断面カットアイコン再描画
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベント</param>
		protected void HideCutPlaneIcon(object sender, EventArgs e)
		{
			this.hideCutPlaneIconTimer.Stop();

			//	非表示
			if (this.showCutPlaneIcon == true)
			{
				// A hovered plane keeps the icons visible even after the timer fires.
				if (this.selectCutPlaneIndex < 0)
				{
					this.showCutPlaneIcon = false;
					this.InvalidateAndRedraw();
				}
			}
		}

		/// <summary>
		/// 計測点ボタン操作
		/// </summary>
		/// <param name="e">マウスイベント</param>
		/// <returns>処理成否</returns>
		protected bool MeasureProcessKeyInMouseDown(MouseEventArgs e)
		{
			// A left press near the last measure click replays the stored Back or Space key, only
			// in measure mode or measure markup.
			if ((this.MeasureMode == true) || (this.markupMode == MarkupMode.Measure))
			{
				if ((this.measureProcessKeyInMouseDown != Keys.None) && (e.Button == MouseButtons.Left))
				{
					//	Surface3などの場合は、按下時の都合上かなり範囲を大きくする
					int radius;

					if ((this.gestureEvent == false) && (Application.TouchWindow.IsLegacyEvent() == false))
					{
						// The hit square is 30 pixels wide for plain mouse input and 60 for
						// gesture or legacy touch input. For a key point at (200,150) with side
						// 30, the rectangle is (185,135,30,30), which accepts x from 185 to 214
						// and y from 135 to 164.
						radius = 30;
					}
					else
					{
						radius = 60;
					}

					//	判定範囲
					var rect = new Rectangle(this.measureProcessKeyPointInMouseDown.X - (radius / 2), this.measureProcessKeyPointInMouseDown.Y - (radius / 2), radius, radius);

					if (rect.Contains(e.Location) == true)
					{
						//	戻る
						if (this.measureProcessKeyInMouseDown == Keys.Back)
						{
							if (this.shadingDocument.ProcessBackOfMeasure() == true)
							{
								//	再描画
								this.InvalidateAndRedraw();
								// A Back that succeeds disarms the tap target.
								this.measureProcessKeyInMouseDown = Keys.None;
								return true;
							}
						}
						else
						//	次へ
						if (this.measureProcessKeyInMouseDown == Keys.Space)
						{
							if (this.shadingDocument.ProcessNextOfMeasure() == true)
							{
								//	再描画
								this.InvalidateAndRedraw();

								//	実行禁止判定の場合
								if (this.shadingDocument.IsEndProcessNextOfMeasure() == true)
								{
									// After a successful Next, if the measurement cannot advance
									// further, the next tap acts as Back; otherwise it stays
									// Space.
									this.measureProcessKeyInMouseDown = Keys.Back;
								}
								return true;
							}
						}
					}
				}
			}

			// Any press that is not consumed disarms the tap target, including a press outside the
			// square or a Back or Next that fails.
			this.measureProcessKeyInMouseDown = Keys.None;
			return false;
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_EnterButtonClick(object sender, EventArgs e)
		{
			//	図形移動モード
			if (this.MoveEntityMode == true)
			{
				this.EnterMoveEntityMode();
				return;
			}

			//	選択図形確定
			if (this.SelectEntityMode == true)
			{
				// Enter passes false to EndSelectEntity, while the End button passes true.
				this.EndSelectEntity(false);
				return;
			}
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_BackButtonClick(object sender, EventArgs e)
		{
			//	図形移動モード
			if (this.MoveEntityMode == true)
			{
				// In move-entity mode, Back cancels through the move manager.
				this.moveEntityManager.Cancel();

				//	再描画
				this.InvalidateAndRedraw();
			}
			else
			//	計測モード
			if (this.MeasureMode == true)
			{
				if (this.shadingDocument.ProcessBackOfMeasure() == true)
				{
					//	再描画
					this.InvalidateAndRedraw();
				}
			}
			else
			//	図形選択モード部
			if (this.SelectEntityMode == true)
			{
				if (this.selectEntityKeys.Count > 0)
				{
					// Back removes the most recently added selection key, so repeated Backs undo
					// selections in reverse order.
					var index = this.selectEntityKeys.Count - 1;
					this.selectEntityKeys.RemoveAt(index);
					this.InvalidateAndRedraw();
				}
			}
			else
			//	作画モード
			if (this.SelectMode == true)
			{
				//	戻る Operation
				Application.MainForm.OnCommand("Cmd.Operation.Back");
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_EndButtonClick(object sender, EventArgs e)
		{
			//	図形移動モード
			if (this.MoveEntityMode == true)
			{
				this.CancelMoveEntityMode();
				return;
			}

			//	計測モード
			if (this.MeasureMode == true)
			{
				// Clearing MeasureMode is the only step End takes for measurement here.
				this.MeasureMode = false;
				return;
			}

			//	選択図形確定
			if (this.SelectEntityMode == true)
			{
				this.EndSelectEntity(true);
				return;
			}

			//	作画モード終了要求
			if (this.SelectMode == true)
			{
				this.SelectMode = false;
			}
		}

		/// <summary>
		/// ボタンイベント(クリア)
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_ClearButtonClick(object sender, EventArgs e)
		{
			//	図形移動モード
			if (this.MoveEntityMode == true)
			{
				// Clear does nothing in the move-entity, measure and select-entity modes; only
				// select mode sends the Clear command.
				return;
			}

			//	計測モード
			if (this.MeasureMode == true)
			{
				return;
			}

			//	図形選択モード
			if (this.SelectEntityMode == true)
			{
				return;
			}

			//	作画モード
			if (this.SelectMode == true)
			{
				Application.MainForm.OnCommand("Cmd.Operation.Clear");
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_MoveButtonClick(object sender, EventArgs e)
		{
			//	作画モード
			var searchCrossPointInfo = this.searchCrossPointInfo;
			if (searchCrossPointInfo != null)
			{
				var entityId = searchCrossPointInfo.EntityID;

				// The move command carries only the entity id after the "|", without the external
				// id.
				Application.MainForm.OnCommand("Cmd.Common.Move.CG" + "|" + entityId.ToString());
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_PropertyButtonClick(object sender, EventArgs e)
		{
			var searchCrossPointInfo = this.searchCrossPointInfo;
			if (searchCrossPointInfo != null)
			{
				var externalId = searchCrossPointInfo.ExternalID;
				var entityId = searchCrossPointInfo.EntityID;

				//	プロパティフォーム表示
				this.ShadingForm.ShowPropertyForm(externalId, entityId);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_SelectPropertyButtonClick(object sender, EventArgs e)
		{
			//	プロパティフォーム表示
			this.ShadingForm.ShowPropertyForm(0, 0);
			GC.KeepAlive(this);
		}
	
		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_ViewButtonClick(object sender, EventArgs e)
		{
			// The view name and look-up flag are read from the menu that raised the event; a
			// sender of any other type is ignored.
			var contextMenu = sender as ShadingPanelContextMenu;

			if (contextMenu != null)
				this.RotateTargetView(contextMenu.ViewName, contextMenu.IsLookUp);
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_HyperLinkSettingButtonClick(object sender, EventArgs e)
		{
			//	図形データ
			var searchCrossPointInfo = this.searchCrossPointInfo;
			if (searchCrossPointInfo != null)
			{
				var entityId = searchCrossPointInfo.EntityID;
				var externalId = searchCrossPointInfo.ExternalID;

				// Unlike the selection command, the hyperlink command separates its two ids with
				// "|" rather than a comma.
				Application.MainForm.OnCommand("Cmd.Common.HyperLink" + "|" + externalId.ToString() + "|" + entityId.ToString());
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_CutButtonClick(object sender, EventArgs e)
		{
			//	Hit図形
			var searchCrossPointInfo = this.searchCrossPointInfo;
			if (searchCrossPointInfo != null)
			{
				// The new plane sits 10 units along the hit face's normal from the cross point and
				// faces along that normal. For example, cross point (0,0,0) with normal (0,0,1)
				// gives the point (0,0,10).
				var normal = searchCrossPointInfo.CrossFaceNormal * 10.0f;
				var point = searchCrossPointInfo.CrossPoint + normal;
				var forward = searchCrossPointInfo.CrossFaceNormal;

				// At most six cut planes are allowed; asking for a seventh shows an error and adds
				// nothing.
				if (this.shadingDocument.CutPlanes.Count < 6)
				{
					this.shadingDocument.CutPlanes.Add(point, forward);

					//	選択情報の選択中断面カットインデックス更新
					var index = this.shadingDocument.CutPlanes.Count - 1;
					// The new plane is the last one in the list, so with no planes before it the
					// command becomes "Cmd.Drawing.ShadingLayersSetting.Cut|0|DefaultSet".
					var code = "|DefaultSet";

					//	断面ごとの設定を反映するコマンドを実行する
					Application.MainForm.OnCommand("Cmd.Drawing.ShadingLayersSetting.Cut" + "|" + index.ToString() + code);

					//	再描画
					this.InvalidateAndRedraw();
				}
				else
				{
					Application.MessageBox.ShowError("断面カットは６面を超えて指定できません。");
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_AllCutButtonClick(object sender, EventArgs e)
		{
			//	Hit図形
			var searchCrossPointInfo = this.searchCrossPointInfo;
			if (searchCrossPointInfo != null)
			{
				var normal = searchCrossPointInfo.CrossFaceNormal * 10.0f;
				var point = searchCrossPointInfo.CrossPoint + normal;
				var forward = searchCrossPointInfo.CrossFaceNormal;

				if (this.shadingDocument.CutPlanes.Count < 6)
				{
                    // カット断面を追加
					this.shadingDocument.CutPlanes.Add(point, forward);

					// This variant sends no per-plane layer command; it calls UpdateCutPlaneFlag
					// on the document instead.
					this.shadingDocument.UpdateCutPlaneFlag();

					//	再描画
					this.InvalidateAndRedraw();
				}
				else
				{
					Application.MessageBox.ShowError("断面カットは６面を超えて指定できません。");
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		/// <param name="sender">イベント発生者</param>
		/// <param name="e">マウスイベント</param>
		protected void ContextMenu_LayerCutButtonClick(object sender, EventArgs e)
		{
			//	Hit図形
			var searchCrossPointInfo = this.searchCrossPointInfo;
			if (searchCrossPointInfo != null)
			{
				var normal = searchCrossPointInfo.CrossFaceNormal * 10.0f;
				var point = searchCrossPointInfo.CrossPoint + normal;
				var forward = searchCrossPointInfo.CrossFaceNormal;

				if (this.shadingDocument.CutPlanes.Count < 6)
				{
					this.shadingDocument.CutPlanes.Add(point, forward);

					//	選択情報の選択中断面カットインデックス更新
					var index = this.shadingDocument.CutPlanes.Count - 1;
					// This variant is the same as the cut button except for the "|Add" suffix,
					// where the cut button uses "|DefaultSet".
					var code = "|Add";

					//	断面ごとの設定を反映するコマンドを実行する
					Application.MainForm.OnCommand("Cmd.Drawing.ShadingLayersSetting.Cut" + "|" + index.ToString() + code);

					//	再描画
					this.InvalidateAndRedraw();
				}
				else
				{
					// The six-plane limit is the same as in the other two cut handlers.
					Application.MessageBox.ShowError("断面カットは６面を超えて指定できません。");
				}
			}
			GC.KeepAlive(this);
		}
	}
}
