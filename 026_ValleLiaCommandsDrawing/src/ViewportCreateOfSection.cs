/*
 * Runs a two-stage section-view command. In the first stage the user picks two diagonal corners on
 * a plan view (elevation 0), and the range is previewed as a rubber rectangle with a filled
 * direction arrow and a provisional section mark. In the second stage the user picks a point on a
 * layout, where a new viewport with elevation 90, facing along the range, is created together with
 * a final mark, and the two are linked by ID. SelectItem switches between selectRangePoint and
 * selectPoint and decides which stage each mouse, key and panel callback serves. rubberRectangle's
 * shape carries the direction, centre, width and height that CreateMark, SetViewportShowEntityIDs,
 * SetViewportSize, CreateView and GetClip all read, so it must be set before any of them runs.
 * Preview marks are made in an update batch that CancelUpdateEntities discards before each rebuild
 * and FlushUpdateEntities commits.
 */
using System;
using System.Collections.Specialized;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Primitives.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 断面ビュー作成
	/// </summary>
	/// <remarks>
    /// 親ビューの範囲を選択して断面図を作成します。
	/// </remarks>
	public partial class ViewportCreateOfSection : Command
	{
		//-------------------------------------------------------------------------------
		//
		//  使用する静的領域の初期キー
		//
		//-------------------------------------------------------------------------------
		/// <summary>
		/// 使用する静的領域の初期キー
		/// </summary>
		private const string LayerInitialKey = "表示\\断面図記号\\";

		//-------------------------------------------------------------------------------
		//
		//  使用する領域のパネル
		//
		//-------------------------------------------------------------------------------
		/// <summary>
		/// 範囲点から作成表示する域
		/// </summary>
		private ViewportCreateOfSectionPanel panel = null;

		/// <summary>
		/// 高さ表示領域
		/// </summary>
		private ViewportCreateOfSectionHeightPanel heightPanel = null;

		/// <summary>
		/// 印刷設定領域
		/// </summary>
		private ViewportPrintPanel panelPrint = null;

		/// <summary>
		/// 選択点
		/// </summary>
		private SelectPoint selectRangePoint = null;

		/// <summary>
		/// 選択点
		/// </summary>
		private SelectPoint selectPoint = null;

		/// <summary>
		/// Rubber
		/// </summary>
		private ValleLia.Drawing.RubberOfPrimitive rubberItem = null;

		/// <summary>
		/// ラバー矩形
		/// </summary>
		private Rectangle rubberRectangle = null;

		/// <summary>
		/// ラバーの向き印
		/// </summary>
		private PaintArea rubberPaintArea = null;

		/// <summary>
		/// Rubber2
		/// </summary>
		private ValleLia.Drawing.RubberOfPrimitive rubberItem2 = null;

		/// <summary>
		/// ラバー矩形2
		/// </summary>
		private Rectangle rubberRectangle2 = null;

		//-------------------------------------------------------------------------------
		//
		//  使用する変数
		//
		//-------------------------------------------------------------------------------
		/// <summary>
		/// 範囲のサイズ
		/// </summary>
		private System.Drawing.Size rangeSize;

		/// <summary>
		/// ビューポートに表示するオブジェクトのIDのリスト
		/// </summary>
		private UInt32Collection viewportShowEntityIDs = null;

		/// <summary>
		/// ビューポートサイズ
		/// </summary>
		private System.Drawing.SizeF viewportSize;

		/// <summary>
		/// ビューポートベース階に関係するオフセットのY値
		/// </summary>
		private float viewportOffsetY = 0f;

		/// <summary>
		/// データベースの設定
		/// </summary>
		private SettingsProvider databaseSetting = null;
		//-------------------------------------------------------------------------------
		//
		//  生成
		//
		//-------------------------------------------------------------------------------
		/// <summary>
		/// 断面ビュー作成
		/// </summary>
		public ViewportCreateOfSection()
		{
			// Turned on so that the command takes part in layout creation, which OnCreateLayout
			// handles by rebuilding the preview mark.
			EnabledCreateLayout = true;
		}

		//-------------------------------------------------------------------------------
		//
		//  初期設定が終わるとコールされる
		//
		//-------------------------------------------------------------------------------
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The command works only from picked points, so any selection handed in is emptied.
			selectEntity.Clear();

			// The same key is passed to SetLayerInitial in OnStart, so the registered layer panel
			// and the starting layer agree.
			AddLayerPanel(LayerPanelValueType.Level1, LayerInitialKey);

			AddDesignPanel(DesignPanelValueType.Level1, true, true, true, false, false);

			// Cached once and shared by the main panel and the height panel, both of which read
			// their defaults from it.
			databaseSetting = Database.Settings;

			//
			//  設定
			//
			panel = new ViewportCreateOfSectionPanel(databaseSetting);
			AddPanel(panel, 20);

			heightPanel = new ViewportCreateOfSectionHeightPanel();
			heightPanel.Initialize(FloorHeightSetting, databaseSetting);
			AddPanel(heightPanel, 20);

			panelPrint = new ViewportPrintPanel(this, ViewportPrintPanel.CallerType.ViewportCreateOfSection);
			AddPanel(panelPrint);

			// Direction and fit-angle changes rebuild the rubber, the mark and the size; scale and
			// height changes only resize; name and mark changes only rebuild the mark.
			panel.DirectionChanged += new EventHandler(Panel_DirectionChanged);
			panel.ScaleChanged += new EventHandler(Panel_ScaleChanged);
			panel.NameChanged += new System.EventHandler(this.Panel_NameChanged);
			panel.MarkChanged += new EventHandler(Panel_MarkChanged);
			panel.FitViewAngleChanged += new EventHandler(Panel_FitViewAngleChanged);
			heightPanel.HeightChanged += new EventHandler(HeightPanel_HeightChanged);

			//
			//  変数
			//
			selectRangePoint = new SelectPoint();
			// The range picker works in Rectangle mode so that its second point spans a rectangle,
			// while the placement picker takes a single point.
			selectRangePoint.CheckLayerAndBaseFloor = true;
			selectRangePoint.SelectMode = SelectPoint.SelectModeFlags.Rectangle;
			selectPoint = new SelectPoint();
			selectPoint.CheckLayerAndBaseFloor = true;
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;

			//
			//  Rubber
			//
			rubberItem = new ValleLia.Drawing.RubberOfPrimitive();
			System.Drawing.Color color = Application.SystemColors.Rubber;
			rubberItem.SetFixColor(color);
			// The range rubber keeps LayoutID 0, while rubberItem2 gets the picked layout's ID in
			// SetRubberRectangle2.
			rubberItem.LayoutID = 0;

			//  ラバー矩形
			rubberRectangle = new Rectangle();
			// Every rubber primitive in this command uses these same pen values.
			rubberRectangle.PenColor = 7;
			rubberRectangle.PenWidth = 1;
			rubberRectangle.PenPattern = 1;
			rubberItem.Add(rubberRectangle);

			//  ラバーの向き印
			rubberPaintArea = new PaintArea();
			rubberPaintArea.PenColor = 7;
			rubberPaintArea.PenWidth = 1;
			rubberPaintArea.PenPattern = 1;
			// FillColor makes the seven-point arrow built in SetRubberRectangle draw as a solid
			// shape.
			rubberPaintArea.Paint = ValleLia.Drawing.PaintFlags.FillColor;
			rubberItem.Add(rubberPaintArea);

			AddRubberItem(rubberItem);

			//
			//  Rubber2
			//
			rubberItem2 = new ValleLia.Drawing.RubberOfPrimitive();
			color = Application.SystemColors.Rubber;
			rubberItem2.SetFixColor(color);
			rubberItem2.LayoutID = 0;

			//  ラバー矩形2
			rubberRectangle2 = new Rectangle();
			rubberRectangle2.PenColor = 7;
			rubberRectangle2.PenWidth = 1;
			rubberRectangle2.PenPattern = 1;
			// The placement footprint stays in the XY plane along X, unlike the range rectangle,
			// whose axes follow the picked point and panel.Direction.
			rubberRectangle2.Shape.Normal = Point.ZVector;
			rubberRectangle2.Shape.Vector = Point.XVector;
			rubberItem2.Add(rubberRectangle2);

			AddRubberItem(rubberItem2);

			//
			return true;
		}

		//-------------------------------------------------------------------------------
		//
		//  コマンドの開始時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnStart()
		{
			SetLayerInitial(LayerInitialKey);

			// Every cycle begins in the range stage with no corners picked.
			SelectItem = selectRangePoint;

			SetOperationMessage();

			// Fills the panel with the first free view name before anything is picked.
			SetNewViewName();
		}

		//-------------------------------------------------------------------------------
		//
		//  データパネル上でEnterキー
		//
		//-------------------------------------------------------------------------------
		public override void OnEnter()
		{
			// Enter ends the command only when no corner is picked yet; in every other state it
			// does nothing.
			if (SelectItem == selectRangePoint)
			{
				if (selectRangePoint.Count == 0)
				{
					CommandEnd();
					return;
				}
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  コマンドのステータスのOKが取れた時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnEnterStatus(CommandStatus status)
		{
			// The enabled state mirrors OnEnter: Enter is offered only in the range stage with
			// zero corners.
			if (SelectItem == selectRangePoint)
			{
				if (selectRangePoint.Count == 0)
				{
					status.Enabled = true;
					return;
				}
			}

			status.Enabled = false;
		}

		//-------------------------------------------------------------------------------
		//
		//  キーマネージャの<<左ボタンがクリックされた時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnBack()
		{
			// The back button works in steps. From placement it returns to the range stage.
			// Otherwise, if committed work exists, the last commit is undone. Only with nothing to
			// undo in the range stage does the command end.
			rubberItem.Visible = false;
			rubberItem2.Visible = false;

			if (SelectItem == selectPoint)
			{
				SelectItem = selectRangePoint;

				if (selectRangePoint.Count == 2)
				{
					// Only the second corner is dropped, so the first stays fixed and the user
					// re-picks just the opposite corner.
					selectRangePoint.Items.RemoveAt(1);
				}
			}
			else if (FlushCount > 0)
			{
				Undo();
			}
			else if (SelectItem == selectRangePoint)
			{
				CommandEnd();
				return;
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  コマンドのステータスのOKが取れた時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		//-------------------------------------------------------------------------------
		//
		//  表示が変更された時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnCurrentLayoutChanged()
		{
			if (SelectItem == selectPoint)
			{
				// Re-runs the same layout registration as on entering the placement stage, now for
				// the newly current layout.
				ViewportCommand.AddAdditionalPointOfViewOnLayout(ref this.selectPoint, CurrentLayout);
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  マウスが移動した時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (SelectItem == selectRangePoint)
			{
				if (selectRangePoint.Count >= 1)
				{
					// With the first corner fixed, the rubber follows the cursor, and the old
					// preview mark is discarded before a new one is built.
					SetRubberRectangle(selectRangePoint[0], tempItem);

					CancelUpdateEntities();

					CreateMark();
				}
			}
			else
			{
				// The viewport footprint follows the cursor only until the placement point is
				// taken.
				if (selectPoint.Count == 0)
				{
					SetRubberRectangle2(tempItem);
				}
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  ビューポートの上から外れた時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnLeavePoint()
		{
			if (SelectItem == selectRangePoint)
			{
				// Passing nulls hides the range rubber, and the preview mark batch is dropped as
				// well.
				SetRubberRectangle(null, null);

				CancelUpdateEntities();
			}
			else
			{
				SetRubberRectangle2(null);
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  マウスが左クリックされた時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnSelectChangedPoint()
		{
			if (SelectItem == selectRangePoint)
			{
				if (this.selectRangePoint.Count > 0)
				{
					// Only the newest pick is checked. It must come from a viewport, that viewport
					// must not be a viewport bar, and its view must have Elevation 0; otherwise
					// Back() removes the pick and an error is shown, so the count drops again.
					var n = selectRangePoint.Count - 1;
					SelectedPoint sp;
					var item = selectRangePoint[n];
					sp = (SelectedPoint)item;

					var vp = sp.Viewport;

					if (vp == null)
					{
						selectRangePoint.Back();
						Message.Error("範囲の指定は平面で行ってください。");
					}
					else if (vp.IsViewportBar)
					{
						selectRangePoint.Back();
						Message.Error("アラウンドビューで範囲の指定はできません。");
					}
					else
					{
						var view = sp.Viewport.View;
						if (view.Elevation != 0)
						{
							selectRangePoint.Back();
							Message.Error("範囲の指定は平面で行ってください。");
						}
					}
				}

				// The order matters. The rubber is fixed first; SetViewportShowEntityIDs reads its
				// shape; SetViewportSize reads the resulting IDs; only then does the stage switch
				// to placement.
				if (this.selectRangePoint.Count >= 2)
				{
					var p1 = this.selectRangePoint[0];
					var p2 = this.selectRangePoint[1];

					this.SetRubberRectangle(p1, p2);

					this.CancelUpdateEntities();

					this.CreateMark();

					this.SetViewportShowEntityIDs();

					this.SetViewportSize();

					SelectItem = this.selectPoint;

					ViewportCommand.AddAdditionalPointOfViewOnLayout(ref this.selectPoint, CurrentLayout);
				}
				else if (this.selectRangePoint.Count == 0)
				{
					// When all corners were removed, the preview rubber and mark are cleared.
					this.SetRubberRectangle(null, null);

					this.CancelUpdateEntities();
				}

				// メッセージの設定
				this.SetOperationMessage();
			}
			else
			{
				// The preview mark is cancelled so that the new viewport and its final mark go
				// into one fresh batch, which is either flushed together or cancelled together.
				if (this.selectPoint.Count >= 1)
				{
					this.CancelUpdateEntities();

					var viewport = this.CreateView();

					if (viewport != null)
					{
						var mark = this.CreateMark();
						if (mark != null)
						{
							// The ID list is read, appended and assigned back so that the change
							// passes through the property setter; the mark gets the viewport ID in
							// turn, linking both ways.
							UInt32Collection ms = viewport.SectionViewMarkIDs;
							ms.Add(mark.ID);
							viewport.SectionViewMarkIDs = ms;

							mark.TargetViewportID = viewport.ID;
						}

						this.FlushUpdateEntities();
					}
					else
					{
						// CreateView returns null when the parameter check fails, and cancelling
						// then drops the unfinished viewport entity.
						this.CancelUpdateEntities();
					}

					// Whether creation succeeded or failed, the command resets to the range stage
					// with a fresh name, ready for another section.
					this.selectRangePoint.Clear();
					this.selectPoint.Clear();

					this.SetNewViewName();

					SelectItem = this.selectRangePoint;

					this.SetRubberRectangle(null, null);

					this.SetRubberRectangle2(null);

					// メッセージの設定
					this.SetOperationMessage();
				}
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  コマンドがLayout作成でコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnCreateLayout(CreateLayoutArgs e)
		{
			// After the layout is created, the preview mark is rebuilt only if a full range
			// exists.
			CreateLayout(e);

			// 作成点を表示用の矩形を作成
			if (this.selectRangePoint.Count >= 2)
			{
				CreateMark();
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  ポップアップメニューが表示された時にコールされる
		//
		//-------------------------------------------------------------------------------
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The popup panel wraps the main panel, and its ParamChanged reuses Panel_MarkChanged,
			// so edits made there rebuild the mark too.
			var panel = new ViewportCreateOfSectionContextPanel(this.panel);

			panel.ParamChanged += new System.EventHandler(this.Panel_MarkChanged);

			contextForm.Panel = panel;
		}

		//-------------------------------------------------------------------------------
		//
		//  操作のメッセージを設定
		//
		//-------------------------------------------------------------------------------
		private void SetOperationMessage()
		{
			if (SelectItem == this.selectRangePoint)
			{
				if (this.selectRangePoint.Count == 0)
				{
					// The prompt depends on the stage and, in the range stage, on whether the
					// first corner is set.
					OperationMessage = "範囲の頂点を平面で指定します";
				}
				else
				{
					OperationMessage = "対角にあたる､もう一方の頂点を平面で指定します";
				}
			}
			else
			{
				OperationMessage = "ビューを作成する位置を指定します";
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  新規のビュー名称を取得する
		//
		//-------------------------------------------------------------------------------
		private void SetNewViewName()
		{
			// Tries index 1, 2, … in turn, formatting each converted index twice into the name and
			// comparing it with every existing viewport name. For example, if the name for 1
			// exists and the one for 2 is free, the loop runs twice, the panel gets the name for
			// 2, and index ends at 3.
			var nameTaken = true;
			int index = 1;
			string text = null;

			while (nameTaken)
			{
				text = string.Format("断面図 {0}-{0}'", StringConvert.GetHalfAlphaLToString(index));

				nameTaken = false;
				foreach (var item in Viewports.Values)
				{
					if (item.Name == text)
					{
						nameTaken = true;
						break;
					}
				}

				index = index + 1;
				// The loop also stops once index reaches 676, so the last name tried uses index
				// 675 and is used even if it is taken.
				if (index >= 26 * 26)
				{
					break;
				}
			}

			panel.ViewName = text;
		}

		//-------------------------------------------------------------------------------
		//
		//  ラバー_矩形を設定
		//
		//-------------------------------------------------------------------------------
		private void SetRubberRectangle(SelectedPoint p1, SelectedPoint p2)
		{
			// The range rubber is shown only when both points exist, both carry a viewport, and
			// both views have Elevation 0; every other case hides it. The redraw at the end runs
			// in all cases.
			if (p1 != null)
			{
				if (p2 != null)
				{
					var vp1 = p1.Viewport;
					var vp2 = p2.Viewport;

					if (vp1 != null)
					{
						if (vp2 != null)
						{
							if (vp1.View.Elevation == 0 && vp2.View.Elevation == 0)
							{
								rubberItem.Visible = true;

								// The axes come from the second point and are then turned about
								// the normal by panel.Direction, so the rectangle's sides follow
								// the chosen section direction.
								rubberRectangle.Shape.Normal = p2.Normal;
								rubberRectangle.Shape.Vector = p2.Vector;

								// ビューが存在するならば回転角度をセットする
								rubberRectangle.Shape.Vector.RotateV(rubberRectangle.Shape.Normal, panel.Direction);

								// 変換
								Matrix matrix = Matrix.ToPlane(rubberRectangle.Shape.Normal, rubberRectangle.Shape.Vector);
								// Both corners are moved into plane coordinates so that width and
								// height are measured along the rotated axes. For example, corners
								// (0,0) and (4000,2000) with unrotated world axes give a width of
								// 4000 and a height of 2000; turning by a quarter turn measures
								// them the other way, giving 2000 and 4000.
								var point1 = p1.Point * matrix;
								var point2 = p2.Point * matrix;
								point1.Z = (p2.Point * matrix).Z;
								point2.Z = (p2.Point * matrix).Z;

								// center
								var center = (p1.Point + p2.Point) * 0.5;
								rubberRectangle.Shape.Center = center;
								rubberRectangle.Shape.Center.Z = 0;

								// length
								rubberRectangle.Shape.Width = System.Math.Abs(point1.X - point2.X);
								rubberRectangle.Shape.Height = System.Math.Abs(point1.Y - point2.Y);

								// ベクトル
								var vector = rubberRectangle.Shape.Vector;
								var vectorY = rubberRectangle.Shape.YVector;

								// center
								var shape = this.rubberRectangle;
								center = shape.Shape.Center;

								var w = shape.Shape.Width * 0.5f;
								var h = shape.Shape.Height * 0.5f;

								// set of point
								rubberPaintArea.Points.Clear();

								// With w as the half width and h as the half height, the arrow's
								// points are the tip (0,h), the head corners ±w/2, and a shaft
								// ±w/4 wide running down to -h. For a 4000×2000 range that gives a
								// tip at 1000, head corners at ±1000 and a shaft at ±500 down to
								// -1000.
								rubberPaintArea.Points.Add(center + vectorY * h);
								var w2 = w * 0.5f;
								rubberPaintArea.Points.Add(center + vector * -w2);
								var w4 = w * 0.25f;
								rubberPaintArea.Points.Add(center + vector * -w4);
								rubberPaintArea.Points.Add(center + vector * -w4 + vectorY * -h);
								rubberPaintArea.Points.Add(center + vector * w4 + vectorY * -h);
								rubberPaintArea.Points.Add(center + vector * w4);
								rubberPaintArea.Points.Add(center + vector * w2);

								// set of spline
								rubberPaintArea.IsSplines.Clear();
								// One false entry per point, seven in all, so every segment of the
								// arrow is straight.
								rubberPaintArea.IsSplines.Add(false);
								rubberPaintArea.IsSplines.Add(false);
								rubberPaintArea.IsSplines.Add(false);
								rubberPaintArea.IsSplines.Add(false);
								rubberPaintArea.IsSplines.Add(false);
								rubberPaintArea.IsSplines.Add(false);
								rubberPaintArea.IsSplines.Add(false);
							}
							else
							{
								rubberItem.Visible = false;
							}
						}
						else
						{
							rubberItem.Visible = false;
						}
					}
					else
					{
						rubberItem.Visible = false;
					}
				}
				else
				{
					rubberItem.Visible = false;
				}
			}
			else
			{
				rubberItem.Visible = false;
			}

			SetRedrawRubber();
		}

		//-------------------------------------------------------------------------------
		//
		//  ラバー_矩形２を設定
		//
		//-------------------------------------------------------------------------------
		private void SetRubberRectangle2(SelectedPoint p1)
		{
			// Hidden when there is no point or no layout under the cursor; otherwise drawn on the
			// picked layout.
			if (p1 == null)
			{
				rubberItem2.Visible = false;
			}
			else
			{
				if (p1.Layout == null)
				{
					rubberItem2.Visible = false;
				}
				else
				{
					rubberItem2.Visible = true;
					rubberItem2.LayoutID = p1.Layout.ID;

					// The picked point becomes the corner with the smallest X and largest Y, and
					// the footprint extends right and down. For a 410×210 size the centre is p +
					// (205, -105).
					if (this.panel.FitViewAngle)
					{
						// For Left and Right with FitViewAngle on, width and height swap, matching
						// the swapped range size in CreateView.
						if (this.panel.SectionDirection == ViewportCreateOfSectionPanel.SectionDirectionType.Left ||
							this.panel.SectionDirection == ViewportCreateOfSectionPanel.SectionDirectionType.Right)
						{
							// center
							var y = -this.viewportSize.Width * 0.5f;
							Point offsetPoint = new Point(this.viewportSize.Height * 0.5f, y, 0);
							var center = p1.Point + offsetPoint;
							this.rubberRectangle2.Shape.Center = center;

							// length
							this.rubberRectangle2.Shape.Width = this.viewportSize.Height;
							this.rubberRectangle2.Shape.Height = this.viewportSize.Width;
						}
						else
						{
							// center
							var x = -this.viewportSize.Height * 0.5f;
							var offsetPoint = new Point(this.viewportSize.Width * 0.5f, x, 0);
							var center = p1.Point + offsetPoint;
							this.rubberRectangle2.Shape.Center = center;

							// length
							this.rubberRectangle2.Shape.Width = this.viewportSize.Width;
							this.rubberRectangle2.Shape.Height = this.viewportSize.Height;
						}
					}
					else
					{
						// center
						var x = -this.viewportSize.Height * 0.5f;
						var offsetPoint = new Point(this.viewportSize.Width * 0.5f, x, 0);
						var center = p1.Point + offsetPoint;
						this.rubberRectangle2.Shape.Center = center;

						// length
						this.rubberRectangle2.Shape.Width = this.viewportSize.Width;
						this.rubberRectangle2.Shape.Height = this.viewportSize.Height;
					}
				}
			}

			SetRedrawRubber();
		}

		//-------------------------------------------------------------------------------
		//
		//  ビューポートに表示するオブジェクトのIDのリストを取得する
		//
		//-------------------------------------------------------------------------------
		private void SetViewportShowEntityIDs()
		{
			// The rubber's direction is mapped to paper and rounded to d. The values for edges 0
			// and 2 are mapped the same way, turned back by -d and scaled by the source viewport's
			// Scale, and the axis-aligned rectangle spanning them becomes the search range.
			var sp = this.selectRangePoint[0];
			var shape = this.rubberRectangle;

			var viewport = FindEntity(sp.Viewport.ID) as Entities.Drawing.Viewport;

			var point = sp.Viewport.VectorToPaper(shape.Shape.Vector);
			var d = Calc.Round(point.AngleXY());

			var pe = shape.Shape.get_Edge(0);
			var p1 = sp.Viewport.VectorToPaper(pe);

			var pe2 = shape.Shape.get_Edge(2);
			var p2 = sp.Viewport.VectorToPaper(pe2);

			var angle = -d;
			p1.RotateZ(angle);
			p2.RotateZ(angle);
			p1 *= viewport.Scale;
			p2 *= viewport.Scale;

			var range = new System.Drawing.RectangleF();
			range.X = (float)System.Math.Min(p1.X, p2.X);
			range.Y = (float)System.Math.Min(p1.Y, p2.Y);
			range.Width = (float)System.Math.Abs(p1.X - p2.X);
			range.Height = (float)System.Math.Abs(p1.Y - p2.Y);

			// The source viewport is asked which entities it draws at that angle within the range.
			this.viewportShowEntityIDs = viewport.GetDrawEntityIDs(angle, range);

			DbEntities entities = new DbEntities();
			// IDs that no longer resolve to an entity are skipped before IncludeSynonymousEntity
			// widens the set; the list is then rebuilt from the widened set.
			foreach (var id in this.viewportShowEntityIDs)
			{
				var entity = this.FindEntity(id);
				if (entity != null)
				{
					entities.Add(entity);
				}
			}

			this.IncludeSynonymousEntity(entities);

			this.viewportShowEntityIDs.Clear();
			foreach (var entity in entities.Values)
			{
				this.viewportShowEntityIDs.Add(entity.ID);
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  ビューポートのサイズを取得する
		//
		//-------------------------------------------------------------------------------
		private void SetViewportSize()
		{
			// Width is the rubber width times the panel scale, plus a margin of 10. For example, a
			// width of 4000 at scale 0.01 gives 40 + 10 = 50.
			var sp = this.selectRangePoint[0];
			var viewport = FindEntity(sp.Viewport.ID) as Entities.Drawing.Viewport;

			// 用紙上の表示縮尺
			var scale = this.panel.Scale;

			// 表示位置探しの回転方向
			View view = new View();
			view.Elevation = 90;
			view.Direction = Calc.Round(this.rubberRectangle.Shape.Vector.AngleXY());

			var h1 = this.heightPanel.Height1;
			var h2 = this.heightPanel.Height2;

			// Swapping keeps h1 at or below h2, so the height difference below stays non-negative.
			if (h1 > h2)
			{
				Calc.Swap(ref h1, ref h2);
			}

			// 幅はラバーの矩形の幅と同じ大きさ
			this.viewportSize.Width = (float)(this.rubberRectangle.Shape.Width * scale) + 10f;

			// 高さは床が指定されていた場合は基準の高さにあわせて高さを取得する
			if (Calc.IsNearValue(h1, h2))
			{
				var range = viewport.GetRange(view, scale, this.viewportShowEntityIDs);
				this.viewportSize.Height = range.Height + 10f;

				var offsetY = range.Height * 0.5f;
				this.viewportOffsetY = range.Y + offsetY;
			}
			else
			{
				// For heights 0 and 3000 at scale 0.01, the size height is 30 + 10 = 40 and
				// viewportOffsetY is 1500 × 0.01 = 15.
				this.viewportSize.Height = (float)((h2 - h1) * scale) + 10f;
				this.viewportOffsetY = (float)((h2 + h1) * 0.5 * scale);
			}
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 新規ビューポートを表示する
		/// </summary>
		private Viewport CreateView()
		{
			// The entity is created inside the current update batch, so the caller's cancel or
			// flush decides whether it persists.
			var viewport = (Viewport)CreateEntity(typeof(Viewport));

			// 配置するレイアウト
			SelectedPoint point = this.selectPoint[0];
			viewport.LayoutID = point.Layout.ID;

			// View名
			viewport.Name = this.panel.ViewName;

			// Scale
			viewport.Scale = this.panel.Scale;

			// View
			View view = new View();
			view.Elevation = 90;
			view.Direction = Calc.Round(this.rubberRectangle.Shape.Vector.AngleXY());

			if (panel.FitViewAngle)
			{
				// With FitViewAngle the view is also rotated by the panel direction; without it
				// the rotation is left at the new View's value.
				view.Rotate = panel.Direction;
			}

			viewport.View = view;

			// Range
			System.Drawing.RectangleF range = new System.Drawing.RectangleF();
			if (panel.FitViewAngle)
			{
				if (this.panel.SectionDirection == ViewportCreateOfSectionPanel.SectionDirectionType.Left ||
					this.panel.SectionDirection == ViewportCreateOfSectionPanel.SectionDirectionType.Right)
				{
					System.Drawing.SizeF size = new System.Drawing.SizeF();
					size.Width = this.viewportSize.Height;
					size.Height = this.viewportSize.Width;
					range.Size = size;

				}
				else
				{
					range.Size = this.viewportSize;
				}
			}
			else
			{
				range.Size = this.viewportSize;
			}

			// 位置はビューの基準点になる
			range.Location = point.Point.op_Implicit();

			// ビューの座標系はtopになるので左下に基準点をくるようにYを調整する
			range.Y -= range.Height;

			viewport.Range = range;

			// The view centres on the middle of the range. The offset is then shifted by the band
			// midpoint from SetViewportSize: Front subtracts it from Y, Back adds it to Y, Right
			// adds it to X and Left subtracts it from X. Without FitViewAngle, Y is always
			// reduced.
			viewport.Center = this.rubberRectangle.Shape.Center;

			var off = viewport.Offset;
			if (panel.FitViewAngle)
			{
				switch (this.panel.SectionDirection)
				{
					case ViewportCreateOfSectionPanel.SectionDirectionType.Front:
						off.Y = off.Y - this.viewportOffsetY;
						break;
					case ViewportCreateOfSectionPanel.SectionDirectionType.Right:
						off.X = this.viewportOffsetY + off.X;
						break;
					case ViewportCreateOfSectionPanel.SectionDirectionType.Left:
						off.X = off.X - this.viewportOffsetY;
						break;
					case ViewportCreateOfSectionPanel.SectionDirectionType.Back:
						off.Y = this.viewportOffsetY + off.Y;
						break;
					default:
						break;
				}
			}
			else
			{
				off.Y = off.Y - this.viewportOffsetY;
			}
			viewport.Offset = off;

			// SortNo
			viewport.SortNo = point.Layout.ViewportList.GetMaximumSortNo() + 1;

			// グリッド
			viewport.GridPitch = 1000;

			//  FL表示をオンにする
			viewport.EnabledFloorHeightLine = true;

			// クリップの設定
			viewport.Clip = GetClip();

			// プロジェクションのマスクを設定
			var p1 = this.selectRangePoint[0];
			var vp = p1.Viewport;

			// Floor and layer masks are copied from the viewport of the first corner, so the
			// section shows the same floors and layers as the plan it was cut from.
			if (vp != null)
			{
				viewport.FloorMask = vp.FloorMask;
				viewport.ExternalFloorMask = p1.Viewport.ExternalFloorMask;
				viewport.LayerMask = p1.Viewport.LayerMask;
				viewport.ExternalLayerMask = p1.Viewport.ExternalLayerMask;
			}

			// 印刷設定
			viewport.ImportPrintSetting(panelPrint.NewPrintSetting);

			// 隠線除去設定
			viewport.SetAutoHiddenLineFromSettings();

			// スクロール量よりオフセットを設定
			viewport.SaveOffsetByCurrentScrollPosition();

			// パラメータの正当性チェック
			var ss = new StringCollection();
			// Problems are collected into ss and shown together; returning null makes the caller
			// cancel the batch.
			if (!viewport.CheckParameters(ss))
			{
				Message.Error(ss);

				return null;
			}

			return viewport;
		}

		//-------------------------------------------------------------------------------
		//
		//  角度が変更された時
		//
		//-------------------------------------------------------------------------------
		void Panel_DirectionChanged(object sender, System.EventArgs e)
		{
			this.SetRubberRectangle(this.selectRangePoint[0], this.selectRangePoint[1]);

			if (this.selectRangePoint.Count >= 2)
			{
				this.CancelUpdateEntities();

				this.CreateMark();
			}

			// The size exists only after both corners are set, so it is recomputed only in the
			// placement stage.
			if (SelectItem == this.selectPoint)
			{
				this.SetViewportSize();
			}
		}

		//-------------------------------------------------------------------------------
		//
		//  縮尺が変更された時
		//
		//-------------------------------------------------------------------------------
		void Panel_ScaleChanged(object sender, System.EventArgs e)
		{
			// A new scale only changes the size; the footprint picks up the new size on the next
			// mouse move through SetRubberRectangle2.
			if (SelectItem == this.selectPoint)
			{
				this.SetViewportSize();
			}
		}

        //-------------------------------------------------------------------------------
        //
        //  名称が変更された時
        //
        //-------------------------------------------------------------------------------
        private void Panel_NameChanged(object sender, EventArgs e)
        {
            // The mark carries the view name, so it is rebuilt whenever the range is complete.
            if (this.selectRangePoint.Count >= 2)
            {
                this.CancelUpdateEntities();

                this.CreateMark();
            }
        }

        //-------------------------------------------------------------------------------
        //
        //  記号が変更された時
        //
        //-------------------------------------------------------------------------------
        void Panel_MarkChanged(object sender, System.EventArgs e)
		{
			// Rebuilding goes through cancel and then create, so at most one preview mark exists
			// in the batch.
			if (this.selectRangePoint.Count >= 2)
			{
				this.CancelUpdateEntities();

				this.CreateMark();
			}
		}
		//-------------------------------------------------------------------------------
		//
		//  フィットする角度の表示が変更された時
		//
		//-------------------------------------------------------------------------------
		void Panel_FitViewAngleChanged(object sender, EventArgs e)
		{
			this.SetRubberRectangle(this.selectRangePoint[0], this.selectRangePoint[1]);

			if (this.selectRangePoint.Count >= 2)
			{
				this.CancelUpdateEntities();

				this.CreateMark();
			}

			if (SelectItem == this.selectPoint)
			{
				this.SetViewportSize();
			}
		}

		/// <summary>
		/// Heights affect only the size and the clip, so only the size is recomputed here, and only
		/// in the placement stage.
		/// </summary>
		void HeightPanel_HeightChanged(object sender, EventArgs e)
		{
			if (SelectItem == this.selectPoint)
			{
				this.SetViewportSize();
			}
		}



		//-------------------------------------------------------------------------------
		//
		//  断面図記号を作成する
		//
		//-------------------------------------------------------------------------------
		/// <summary>
		/// Builds the section mark on the plan over the picked range: the cut line along the range's
		/// direction through its centre, as wide as the range, sized from the panel and named after
		/// the view to be made. Null when the panel asks for no mark or the range is not shown.
		/// </summary>
		private SectionViewMark CreateMark()
		{
			if (!this.panel.Mark || !this.rubberItem.Visible)
			{
				return null;
			}

			// Callers cancel the batch before calling, so this mark replaces any earlier preview.
			var mark = CreateEntity(typeof(SectionViewMark)) as SectionViewMark;
			if (mark == null)
			{
				return null;
			}

			var shape = this.rubberRectangle.Shape;
			mark.BasePoint = shape.Center;
			mark.Vector = shape.Vector;
			mark.DistanceOfHorizon = shape.Width;
			mark.DistanceOfVertical = shape.Height;
			mark.TargetViewportName = this.panel.ViewName;
			mark.MarkLength = this.panel.MarkLength;
			mark.MarkArrowW = this.panel.MarkArrowW;
			mark.MarkArrowL = this.panel.MarkArrowL;

			// Text settings are copied only when the panel has a format; the background is always
			// copied.
			var textFormat = this.panel.TextFormatSetting;
			if (textFormat != null)
			{
				mark.TextFamilyName = textFormat.FamilyName;
				mark.TextBold = textFormat.Bold;
				mark.TextItalic = textFormat.Italic;
				mark.TextSize = textFormat.TextSize;
				mark.TextMagnification = textFormat.Magnification;
				mark.TextSpace = textFormat.Space;
			}
			mark.TextBackground = this.panel.TextBackground;

			return mark;
		}

		//-------------------------------------------------------------------------------
		//
		//  クリップを取得する
		//
		//-------------------------------------------------------------------------------
		private ValleLia.Drawing.ViewportClip GetClip()
		{
			if (this.selectRangePoint.Count < 2)
			{
				return null;
			}

			var clip = new ValleLia.Drawing.ViewportClip();

			var p1 = this.selectRangePoint[0];
			var p2 = this.selectRangePoint[1];

			// The box is centred between the two picks, faces up along Z, and takes the rubber's
			// direction, width and height.
			clip.Box.Center = (p2.Point + p1.Point) * 0.5f;

			clip.Box.Normal = Point.ZVector;
			clip.Box.Vector = this.rubberRectangle.Shape.Vector;
			clip.Box.Width = this.rubberRectangle.Shape.Width;
			clip.Box.Height = this.rubberRectangle.Shape.Height;

			clip.TargetAll = false;
			clip.TargetExternal = true;
			clip.RouteCut = true;
			clip.SteelCut = true;
			clip.FrameCut = true;
			clip.ShowHideAreaMark = true;

			var name1 = this.heightPanel.FloorName1;
			var name2 = this.heightPanel.FloorName2;
			var h1 = this.heightPanel.Height1;
			var h2 = this.heightPanel.Height2;

			// Names are swapped with the heights, so name1 always belongs to the lower height.
			if (h1 > h2)
			{
				Calc.Swap(ref h1, ref h2);
				var temp = name1;
				name1 = name2;
				name2 = temp;
			}

			// 床が指定されていた場合はカットする高さをその床に制限する
			if (Calc.IsNearValue(h1, h2))
			{
				// 床カットの場合は奥行情報を消すことでビューポートに指定床のみ表示させる
				clip.Box.Depth = 0;

				if (panel.Scale != 0)
				{
					// 高さで切るのでビューポートの高さをクリップ厚さとして設定する
					var height = this.viewportSize.Height - 10.0;
					// The viewport height minus its margin of 10, divided by the scale, gives the
					// depth in model units.
					clip.Box.Depth = height / panel.Scale;

					// クリップ位置の調整
					var offsetY = viewportOffsetY;
					clip.Box.Center.Z = offsetY / panel.Scale;
				}
			}
			else
			{
				// For heights 0 and 3000, the depth is 3000.
				clip.Box.Depth = h2 - h1;
				clip.Box.Center.Z = h1;
			}

			// The final centre Z is the band midpoint divided by the scale, minus half the depth.
			// With offset 15, scale 0.01 and depth 3000, that is 1500 - 1500 = 0; with a zero
			// scale it is 0.
			if (panel.Scale != 0)
			{
				// クリップ位置の調整
				var offsetY = viewportOffsetY;
				var d = offsetY / panel.Scale;
				clip.Box.Center.Z = d - clip.Box.Depth * 0.5f;
			}
			else
			{
				clip.Box.Center.Z = 0;
			}

			// ベース階の名称を取得する
			clip.BaseFloorName = name1;
			clip.BaseFloorName2 = name2;

			return clip;
		}
	}
}
