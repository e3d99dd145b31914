/*
 * Implements an interactive drawing command that turns two picked corner points into a building
 * system diagram: stacked floor bands, optional ceiling lines, shafts that interrupt the floor
 * lines, floor-height dimensions with floor names, and a ground-level (GL) line with its offset.
 * OnStart fills the settings panel from the floor height table and shows the dialog, after which
 * the user picks two corners. While the second corner moves, OnMovePoint rebuilds a preview; the
 * second pick rebuilds the diagram once more and commits it. CreateSystemDiagram resets the shared
 * fields (scale, pitch, per-floor heights, shaft widths), then calls CreateRectBuilding and then
 * CreateShaft, because each later step reads the heights and widths the earlier one fills in.
 * Entities are made only through the three Create...Entity helpers, which take layer, colour and
 * pattern from the design panel.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using DRW = ValleLia.Drawing;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Text = ValleLia.Entities.General.Text;
using LineArrowed = ValleLia.Entities.General.LineArrowed;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 系統図作成(SystemDiagramCreate)
	/// </summary>
	public partial class SystemDiagramCreate : Command
	{
		/// <summary>
		/// 文字作成パネルの書式
		/// </summary>
		private TextCreatePanelFormat1 panelFormat;

		/// <summary>
		/// 系統図作成用パネル
		/// </summary>
		private SystemDiagramCreatePanel panel;

		/// <summary>
		/// 系統図の対角点の入力指示クラス
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// 系統図ゴム紐作成
		/// </summary>
		private RubberOfPrimitive rubberItem = null;

		/// <summary>
		/// 長方形図形プリミティブ
		/// </summary>
		private ValleLia.Primitives.Rectangle rubberRectangle = null;

		/// <summary>
		/// 作図する建家要素
		/// </summary>
		private DbEntities entities;

		/// <summary>
		/// 外観・設備の外観条件格納用
		/// </summary>
		private SystemDiagramOutSideSetting outSideSetting;

		/// <summary>
		/// 文字寸法用
		/// </summary>
		private SystemDiagramTextSetting textSetting;

		/// <summary>
		/// グリッド条件格納用
		/// </summary>
		private SystemDiagramGridSetting gridSetting;

		/// <summary>
		/// 倍尺
		/// </summary>
		private double transformScale;

		/// <summary>
		/// ピッチ
		/// </summary>
		private double pitch = 0.0;

		/// <summary>
		/// 各階層の高さ
		/// </summary>
		private double[] floorHeight;

		/// <summary>
		/// 各階層の天井線
		/// </summary>
		private double[] ceilingHeight;


		/// <summary>
		/// 階段室の矩形リスト
		/// </summary>
		private ValleLia.Math.Rectangle[] shaftRect;

		/// <summary>
		/// PS、EVシャフトの幅
		/// </summary>
		private double shaftWidth;

		/// <summary>
		/// PS、EVシャフトの間切り寸法
		/// </summary>
		private double shaftSectionWidth;

		/// <summary>
		/// 寸法表示に必要な幅
		/// </summary>
		private double widthMeasure;

		/// <summary>
		/// GL表示に必要な幅
		/// </summary>
		private double widthGL;

		/// <summary>
		/// レイヤーの頭出し文字
		/// </summary>
		private const string LayerInitialKey = "図形\\2D図形\\";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SystemDiagramCreate()
		{
		}

		/// <summary>
		/// コマンドが開始した直後に呼び出されます。
		/// </summary>
		/// <param name="cmd">コマンド入力された文字列</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択要素</param>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Any prior selection is cleared; the diagram is built only from the picked points and
			// the panel settings.
			selectEntity.Clear();

			// レイヤーパネルを追加
			this.AddLayerPanel(LayerPanelValueType.ModelLocal, LayerInitialKey);

			// 設計パネルを追加
			this.AddDesignPanel(DesignPanelValueType.SelectColor, true, true, true, false, true);

			// コントロールパネルを追加
			this.panel = new SystemDiagramCreatePanel();
			// The show and close handlers copy the building line width into the panel and back to
			// the design panel, so the dialog edits the same width the building lines are drawn
			// with.
			this.panel.ShowDialogEvent += new EventHandler(this.OnShowDialogEvent);
			this.panel.CloseDialogEvent += new EventHandler(this.OnCloseDialogEvent);
			this.AddPanel(this.panel, 20);

			// 四角形の指示点セレクトを生成
			this.selectPoint = new SelectPoint();
			// These flags shape the points that later arrive at OnMovePoint and
			// CreateRectBuilding, which both read each point's Viewport and Layout.
			this.selectPoint.CheckLayerAndBaseFloor = true;
			this.selectPoint.NotUseViewportReviseBaseAngle = true;
			this.selectPoint.ViewportReviseOnPaper = true;
			this.selectPoint.Panel.AnglePitch = "X,Y";

			// 長方形ゴム紐作成
			this.rubberItem = new RubberOfPrimitive();
			// The rubber band uses the system rubber colour, not the design panel colour chosen
			// for the diagram itself.
			this.rubberItem.SetFixColor(Application.SystemColors.Rubber);

			// 長方形の図形プリミティブを生成
			this.rubberRectangle = new ValleLia.Primitives.Rectangle();
			this.rubberRectangle.PenColor = 7;
			this.rubberRectangle.PenWidth = 1;
			this.rubberRectangle.PenPattern = 4;
			// Normal and direction are fixed to world Z and X here. OnMovePoint changes only
			// centre, width and height, so the preview rectangle stays axis aligned in paper
			// space.
			this.rubberRectangle.Shape.Normal = Point.ZVector;              // Z軸ベクトル
			this.rubberRectangle.Shape.Vector = Point.XVector;				// X軸ベクトルを長方形の角度とする
			this.rubberItem.Add(this.rubberRectangle);						// ゴム紐に長方形を追加
			// Registered once; OnMovePoint and the other handlers only toggle Visible instead of
			// adding it again.
			this.AddRubberItem(this.rubberItem);

			// 要素コレクションを生成
			this.entities = new DbEntities();

			return true;
		}

		/// <summary>
		/// コマンドを開始します。
		/// </summary>
		public override void OnStart()
		{
			// 操作メッセージを設定
			this.OperationMessage = "系統図を作図する対角の2点を指定します。";

			// 指示点入力クラスを設定
			this.SelectItem = this.selectPoint;

			// GetFloorSetting replaces this list with its own. baseFloorIndex stays 0 when no row
			// in the height table has the value 0.
			List<SystemDiagramColumnFormatSetting> floorSetting = new List<SystemDiagramColumnFormatSetting>();
			int baseFloorIndex = 0;
			this.GetFloorSetting (ref floorSetting, ref baseFloorIndex);
			foreach (SystemDiagramColumnFormatSetting i in floorSetting)
			{
				this.panel.DrawingFloorSetting.Add (i);
			}
			// Only a non-empty table overrides the panel's floor settings and GL base floor;
			// otherwise the panel keeps what it already holds.
			if (floorSetting.Count > 0)
			{
				this.panel.OutSideSetting.FloorSetting = floorSetting;
				// GLBaseFloorNumber counts from the other end of the list. With 5 floors and
				// baseFloorIndex 3 it becomes 5 - 3 - 1 = 1. CreateSystemDiagram reverses this
				// with FloorCount - 1 - GLBaseFloorNumber, which gives back 3.
				int indxe = floorSetting.Count - baseFloorIndex - 1;				// 逆トレしないと…
				this.panel.OutSideSetting.GLBaseFloorNumber = indxe;
			}


			// コントロールパネルを表示
			if (!this.panel.ShowDialog(true, this.Settings))
			{
				// A cancelled dialog ends the command before any point is picked.
				this.CommandEnd();
			}

			// レイヤーの頭出し文字を設定
			this.SetLayerInitial(LayerInitialKey);
		}

		/// <summary>
		/// コマンドが終了する直前に呼び出されます。
		/// </summary>
		public override void OnEnd()
		{
			// Drops any picked corner, so no point is left over from this run.
			this.selectPoint.Clear();

			// Keeps this command object reachable until this point; the same call closes most
			// methods in the class.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コマンドが中断された直後に呼び出されます。
		/// </summary>
		public override void OnModeChanged()
		{
			// Interruption returns to the no-point state: points and base point are cleared and
			// the rubber rectangle is hidden.
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			this.rubberItem.Visible = false;

			// 作図要素が作成されていたら、解除する
			if (this.entities != null)
			{
				// Discards the uncommitted preview entities. entities becomes null, and
				// CreateSystemDiagram makes a new collection on its next call.
				this.CancelUpdateEntities();
				this.entities = null;
				this.Invalidate();
			}
		}

		/// <summary>
		/// 開始状態のコマンドを終了します。
		/// </summary>
		public override void OnEnter()
		{
			// Confirming here ends the command without drawing. Drawing happens only when the
			// second point is picked in OnSelectChangedPoint, and OnEnterStatus enables this only
			// while no point is picked.
			this.CommandEnd();
		}

		/// <summary>
		/// コマンドメニューを呼び出すメニューが表示される直前に呼び出されます。
		/// </summary>
		/// <param name="status">作図コマンドターン(OK)</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// ターン完了を表示するかどうか
			status.Enabled = this.selectPoint.Count == 0;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 一つ前に戻るメニューを実行した時に呼び出されます。
		/// </summary>
		public override void OnBack()
		{
			// 作図要素が作成されていたら、解除する
			this.CancelUpdateEntities();

			// 操作指示点1点目を入力済みではない場合ダイアログを表示
			if (this.selectPoint.Count == 0)
			{
				// コントロールパネルを表示
				if (!this.panel.ShowDialog(false, this.Settings))
				{
					// Reached only when no corner is picked yet and the reopened dialog is
					// cancelled.
					this.CommandEnd();
					return;
				}
			}
		}

		/// <summary>
		/// 一つ前に戻るメニューが表示される直前に呼び出されます。
		/// </summary>
		/// <param name="status">作図コマンドターン(Back)</param>
		public override void OnBackStatus(CommandStatus status)
		{
			// ターンの表示
			status.Enabled = true;

			GC.KeepAlive(this);
		}


		/// <summary>
		/// Pictureにマウスカーソルがある場合点の位置に移動します。
		/// </summary>
		/// <param name="tempItem">仮の指示点情報</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// 作図要素が作成されていたら、解除する
			this.CancelUpdateEntities();

			// The preview runs only after the first corner is picked. Before that, moving the
			// cursor only clears an old preview.
			if (selectPoint.Count >= 1)
			{
				Point p1 = this.selectPoint[0].Point;
				Point p2 = tempItem.Point;

				Viewport vp = tempItem.Viewport;
				if (vp != null)
				{
					// When the cursor is over a viewport, both points are converted with
					// PointToPaper, so the rubber rectangle is sized on paper, not in the model.
					p1 = vp.PointToPaper(p1);
					p2 = tempItem.Viewport.PointToPaper(p2);
				}

				// Example: corners (0,0) and (40,-30) give centre (20,-15), width 40 and height
				// 30. The absolute values make the order of the two corners irrelevant.
				Point center = (p1 + p2) * 0.5;
				this.rubberRectangle.Shape.Center = center;
				this.rubberRectangle.Shape.Width = System.Math.Abs(p1.X - p2.X);
				this.rubberRectangle.Shape.Height = System.Math.Abs(p1.Y - p2.Y);
				this.rubberItem.LayoutID = tempItem.Layout.ID;
				this.rubberItem.Visible = true;

				// The diagram preview is built from the model points, not the paper points above.
				// It replaces the preview discarded at the top of this method.
				this.CreateSystemDiagram(this.selectPoint[0], tempItem);

				this.Invalidate();
			}
		}

		/// <summary>
		/// Pictureからマウスカーソルが離れた場合呼び出されます。
		/// </summary>
		public override void OnLeavePoint()
		{
			// 作図要素が作成されていたら、解除する
			this.CancelUpdateEntities();

			// Repaints so the discarded preview disappears when the cursor leaves the picture.
			this.Invalidate();
		}

		/// <summary>
		/// 指示点の選択を変更した時に呼び出されます。
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// 作図要素が作成されていたら、解除する
			this.CancelUpdateEntities();

			// 指示点の入力数で処理を分ける
			if (this.selectPoint.Count == 0)
			{
				// With every point removed, the preview is hidden and the base point cleared.
				this.rubberItem.Visible = false;

				// 基準点をクリアー
				this.selectPoint.SetBasePoint();
			}
			else if (this.selectPoint.Count == 1)
			{
				// The first corner becomes the base point that the second pick is taken from.
				Point p = this.selectPoint[0].Point;

				// 基準点を設定
				this.selectPoint.SetBasePoint(p);
			}
			else if (this.selectPoint.Count >= 2)
			{
				// ターンを打った始点と終点で系統図を作成
				this.CreateSystemDiagram(this.selectPoint[0], this.selectPoint[1]);

				// 作図要素の更新を行う
				this.FlushUpdateEntities();

				// 指示点をクリアー
				this.selectPoint.Clear();
				// The input is reset before CommandEnd, so no picked point or visible rubber band
				// is left behind after the commit.
				this.selectPoint.SetBasePoint();
				this.rubberItem.Visible = false;

				// コマンドを終了
				this.CommandEnd();
				return;
			}
		}

		/// <summary>
		/// 線分が階層シャフトと交差あるかどうか
		/// </summary>
		/// <param name="shaftRect">階層シャフトの矩形リスト</param>
		/// <param name="__unnamed001">線分</param>
		bool IsContainShaft(Rectangle[] shaftRect, Line __unnamed001)
		{
			// Returns true when the line lies on or inside at least one shaft rectangle. Every
			// rectangle is tested, and an empty array gives false. Callers use it to leave out
			// floor side lines that would overlap a shaft outline.
			bool result = false;
			for (int i = 0; i < shaftRect.Length; i++)
			{
				Rectangle.ContainsRes res2 = shaftRect[i].Contains3D(__unnamed001);
				if (res2 == Rectangle.ContainsRes.On || res2 == Rectangle.ContainsRes.Include)
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// 階層の幅を取得する
		/// </summary>
		/// <param name="index">対象階層のインデックス</param>
		/// <param name="width">建家の幅</param>
		double GetFloorWidth(int index, double width)
		{
			// Maps the floor's width class to a length. With width 200: Full gives 200, Per75 150,
			// Per50 100, Per25 50, Shaft 0 and None -1. The -1 keeps None floors out of the gls >
			// 0 tests in CreateSystemDiagram; a class not listed leaves 0.
			double result = 0;
			var floorWidthClass = panel[index];

			if (index >= 0 && index < this.panel.FloorCount)
			{
				switch (floorWidthClass)
				{
					case SystemDiagramCreatePanel.FloorWidthClassList.None:
						result = -1;
						break;
					case SystemDiagramCreatePanel.FloorWidthClassList.Full:
						result = width;
						break;
					case SystemDiagramCreatePanel.FloorWidthClassList.Per75:
						result = width * 0.75;
						break;
					case SystemDiagramCreatePanel.FloorWidthClassList.Per50:
						result = width * 0.5;
						break;
					case SystemDiagramCreatePanel.FloorWidthClassList.Per25:
						result = width * 0.25;
						break;
					case SystemDiagramCreatePanel.FloorWidthClassList.Shaft:
						result = 0;
						break;
				}
				return result;
			}
			else						// 範囲外インデックスは非表示
			{
				// An index outside 0..FloorCount-1 gives width 0 here.
				GC.KeepAlive(this);
				return 0;
			}
		}

		/// <summary>
		/// 建家の矩形を作成する
		/// </summary>
		/// <param name="p1">始点</param>
		/// <param name="p2">終点</param>
		Rectangle CreateRectBuilding(SelectedPoint p1, SelectedPoint p2)
		{
			// Builds the building outline. Its size comes from the two corners snapped to pitch,
			// then is widened or narrowed so the margins and shafts fit. Its height is replaced by
			// the sum of the per-floor heights this method writes into floorHeight and
			// ceilingHeight. Finally it is re-centred so it starts at the first corner, just past
			// the margin on that side.
			Rectangle rect = new Rectangle();
			Point center = (p1.Point + p2.Point) * 0.5;
			rect.Center = center;

			Viewport vp;
			// 終点側のビューポートを参照ビューポートとする
			vp = p2.Viewport;
			// Without a viewport the sizes are plain X and Y differences. With one, they are
			// distances measured along the second corner's viewport axes, and the rectangle takes
			// that viewport's orientation.
			if (vp == null)
			{
				rect.Height = Calc.Revise(System.Math.Abs(p1.Point.Y - p2.Point.Y), pitch);
				rect.Width = Calc.Revise(System.Math.Abs(p1.Point.X - p2.Point.X), pitch);
				rect.Vector = Point.XVector;
				rect.Normal = Point.ZVector;
			}
			else
			{
				rect.Height = Calc.Revise(Plane.GetDistance(p1.Point, vp.YVector, p2.Point), pitch);
				rect.Width = Calc.Revise(Plane.GetDistance(p1.Point, p2.Viewport.Vector, p2.Point), pitch);
				rect.Vector = p2.Viewport.Vector;
				rect.Normal = p2.Viewport.Normal;
			}

			// 階層の高さを合計
			double totalHeight = 0;

			// 基準点での補正値
			// 寸法表示部の横幅
			double correctMeasureWidth = 0;
			double correctGLWidth = 0;
			// The dimension and GL margins lie outside the building. correctMeasureWidth collects
			// the left side (left dimensions plus GL) and correctGLWidth the right side (right
			// dimensions plus GL). Each part is 20 divided by the scale and snapped to pitch. At
			// scale 1, with every option on and 20 on the pitch grid, both sides are 40.
			if (this.panel.OutSideSetting.IsDrawMeasure)
			{
				if (this.panel.OutSideSetting.IsDrawMeasureLeft)
				{
					correctMeasureWidth = Calc.Revise(20.0 / this.transformScale, this.pitch);
					widthMeasure = correctMeasureWidth;
					correctMeasureWidth += 0.0;
				}
				if (this.panel.OutSideSetting.IsDrawMeasureRight)
				{
					double correctMeasureWidthSub = Calc.Revise(20.0 / this.transformScale, this.pitch);
					// widthMeasure gets the same value from either side, so it holds a single
					// side's width even when both sides are drawn.
					widthMeasure = correctMeasureWidthSub;
					correctGLWidth = 0.0 + correctMeasureWidthSub;
				}
			}

			// GL表示部の横幅
			if (this.panel.OutSideSetting.IsDrawGL)
			{
				double glWidth = Calc.Revise(20.0 / this.transformScale, this.pitch);
				widthGL = glWidth;
				correctMeasureWidth = glWidth + correctMeasureWidth;
				correctGLWidth = glWidth + correctGLWidth;
			}

			// 全体の横幅と昇降機ホールを含めた横幅を比較
			double avgWidth = 0;
			// avgWidth is the narrowest building allowed. With three or more floors and n shafts
			// it is n shaft widths plus n+1 pitch-wide gaps, all divided by the scale: n = 2,
			// ShaftWidthReviseUp 30, PaperPitch 10 and scale 1 give 60 + 30 = 90. Otherwise one
			// pitch is the minimum.
			if (this.panel.FloorCount > 2)			// 階層が3個以上
			{
				if (this.panel.OutSideSetting.ShaftNumber != 0)
				{
					int  valvavanCount =  this.panel.OutSideSetting.ShaftNumber + 1;
					double valvavanWidthAll = this.panel.GridSetting.PaperPitch * valvavanCount;
					int    shaftCount = this.panel.OutSideSetting.ShaftNumber;
					double shaftWidthAll = this.panel.ShaftWidthReviseUp * shaftCount;
					// This local shadows the shaftWidth field only inside this block; the field
					// itself is what the code further down uses.
					double shaftWidth = shaftWidthAll + valvavanWidthAll;
					avgWidth = shaftWidth / this.transformScale;
				}
				else
				{
					double tmpWidth = this.panel.GridSetting.PaperPitch;
					avgWidth = tmpWidth / this.transformScale;
				}
			}
			else
			{
				double tmpWidth = this.panel.GridSetting.PaperPitch;
				avgWidth = tmpWidth / this.transformScale;
			}
			// When the building is too narrow for the minimum plus margins, it takes exactly the
			// minimum width. Each gap between shafts is then one pitch, matching the avgWidth
			// formula.
			if (rect.Width < (avgWidth + correctMeasureWidth + correctGLWidth))					// 昇降機ホールを含めた横幅よりも地階が短い
			{
				double aryWidth = this.panel.GridSetting.PaperPitch;
				this.shaftSectionWidth = aryWidth / this.transformScale;
				rect.Width = avgWidth;
			}
			else if (this.panel.FloorCount > 2 && this.panel.OutSideSetting.ShaftNumber != 0)
			{
				// 矩形の幅から寸法とGLの表示幅を差し引いた残り幅
				double avgWidthSub = rect.Width - (correctGLWidth + correctMeasureWidth);
				// 階段室の合計幅 = 階段室の(寸法入)幅 * 階段室の数
				double shaftDimWidthSub = this.shaftWidth * this.panel.OutSideSetting.ShaftNumber;

				// 各階で一段ごとの持つ幅
				double shaftSectionWidthSub = (avgWidthSub - shaftDimWidthSub) / (this.panel.OutSideSetting.ShaftNumber + 1);
				// The gaps share what is left after the margins and shafts. Example: width 250,
				// margins 40 and 40, shaftWidth 30, two shafts: (170 - 60) / 3 = 36.67, rounded up
				// to pitch 10 gives 40, so the width becomes 60 + 3 × 40 = 180. The rounding up
				// can make the building slightly wider than the space left.
				this.shaftSectionWidth = SystemDiagramCreatePanel.ReviseUp(shaftSectionWidthSub, pitch);
				double shatSectionAllWidth = (this.panel.OutSideSetting.ShaftNumber + 1) * this.shaftSectionWidth;			// 階段室の間切り合計
				rect.Width = this.shaftWidth * this.panel.OutSideSetting.ShaftNumber + shatSectionAllWidth;
			}
			else
			{
				// Without shafts, the building keeps the picked width minus both margins, rounded
				// up to pitch.
				rect.Width = SystemDiagramCreatePanel.ReviseUp(rect.Width - (correctGLWidth + correctMeasureWidth), pitch);
			}

			// 建家の縦寸法を計算
			double reviseBasePointCeiling = 0;
			double reviseGLCeiling = 0;
			double reviseGLCeilingEv = 0;

			double reviseCelling = 0;

			// These are the minimum vertical sizes in model units. reviseGLCeiling is the least
			// offset of a ceiling line above its floor line, reviseGLCeilingEv the least room kept
			// above the ceiling, and reviseCelling the least floor height. Without ceilings, only
			// one pitch is required per floor.
			if (this.panel.OutSideSetting.IsDrawCeiling)
			{
				double glWidth = this.panel.GridSetting.PaperPitch;
				reviseGLCeiling = glWidth / this.transformScale;			// 天井線下寸法

				double glWidthSub = this.panel.GridSetting.PaperPitch;
				double glWidthSub2 = this.panel.CeilingAboveMinReviseUp + glWidthSub;
				reviseCelling = glWidthSub2 / this.transformScale;			// 天井線上寸法
				reviseGLCeilingEv = this.panel.CeilingAboveMinReviseUp / this.transformScale;
			}
			else
			{
				double glWidth = this.panel.GridSetting.PaperPitch;
				reviseCelling = glWidth / this.transformScale;			// 天井線上寸法
			}

			// 各階の高さをチェック用
			for (int i = 0; i < this.panel.FloorCount; i++)
			{
				// 階高が0でない場合
				if (panel.get_FloorHeight(i) != 0)
				{
					// 最小の高さを設定する
					this.ceilingHeight[i] = reviseGLCeiling;
					// Each floor with a non-zero panel height first gets the minimum sizes, and
					// their sum is the least total height. Floors with zero height keep the 0 that
					// the fresh arrays start with.
					this.floorHeight[i] = reviseCelling;
					reviseBasePointCeiling = reviseCelling + reviseBasePointCeiling;			// 最小の高さの合計を基準点計算に使用
				}
			}

			// 最小の高さの合計を参照して建家の垂直線の高さを再計算
			if (rect.Height < reviseBasePointCeiling)
			{
				// When the drawn height is below that sum, the minimum heights written above stay
				// as they are.
				totalHeight = reviseBasePointCeiling;
			}
			else
			{
				for (int i = 0; i < this.panel.FloorCount; i++)
				{
					// 最下階は0としておく
					if (i == this.panel.FloorCount - 1)
					{
						// The last row gets no height, so it only marks the closing floor line and
						// adds 0 to the total.
						this.floorHeight[i] = 0;
					}
					// 最下階以外はそのまま計算
					else
					{
						double commonHeight;
						if (!Calc.IsNearZero(panel.FloorTotalHeight))
						{
							// Heights are shared in proportion to the panel heights and rounded up
							// to pitch. Example: drawn height 300, panel heights 4000, 3000 and 0
							// (total 7000), pitch 10: 171.4 rounds up to 180 and 128.6 to 130, so
							// the total becomes 310, a little more than picked.
							commonHeight = SystemDiagramCreatePanel.ReviseUp(rect.Height * (panel.get_FloorHeight(i) / panel.FloorTotalHeight), pitch);
						}
						else
						{
							// When every panel height is zero, each floor gets the whole drawn
							// height.
							commonHeight = SystemDiagramCreatePanel.ReviseUp(rect.Height, pitch);
						}

						// 天井線を作図する場合
						if (this.panel.OutSideSetting.IsDrawCeiling)
						{
							// The ceiling offset is CeilingRatio percent of the floor height,
							// rounded up: a ratio of 70 on 180 gives 126. A floor with zero panel
							// height skips all three branches below and keeps height 0, so it
							// draws no band.
							double nowCeiling = SystemDiagramCreatePanel.ReviseUp(this.panel.OutSideSetting.CeilingRatio * commonHeight / 100, pitch);			// 天井部分の補正値追加
							// 階高が0ではない場合
							if (panel.get_FloorHeight(i) != 0)
							{
								// 確保できる最小の高さよりも小さい場合
								if (commonHeight < reviseCelling)
								{
									// The floor is too low for the minimum, so it falls back to
									// the minimum floor height and ceiling offset.
									this.floorHeight[i] = reviseCelling;
									this.ceilingHeight[i] = reviseGLCeiling;
								}
								// 天井線上の最小寸法を確保できない場合
								else if (commonHeight - nowCeiling < reviseGLCeilingEv)
								{
									// There is too little room above the ratio-based ceiling, so
									// the floor height is kept and the ceiling is placed
									// reviseGLCeilingEv below the band's top. With 180 and a
									// minimum of 60, the ratio ceiling of 126 leaves only 54, so
									// the ceiling moves to 120.
									this.floorHeight[i] = commonHeight;
									this.ceilingHeight[i] = commonHeight - reviseGLCeilingEv;
								}
								// 天井の割合で計算する場合
								else
								{
									this.floorHeight[i] = commonHeight;
									this.ceilingHeight[i] = nowCeiling;
								}
							}
						}
						// 天井線を作図しない場合
						else
						{
							// Without ceilings, the proportional height is used as it is, with no
							// minimum check, and the ceiling offset is 0.
							this.floorHeight[i] = commonHeight;
							this.ceilingHeight[i] = 0;
						}
					}
					totalHeight += floorHeight[i];
				}
			}

			// 合計が0出ないことを確認する
			if (!Calc.IsNearZero(totalHeight))
			{
				// The rectangle's height becomes the sum of the floor bands, so later offsets
				// measured from its centre line up exactly with the drawn floors.
				rect.Height = totalHeight;
			}

			// 中心点を計算する
			Point leftBottom = p1.Point;
			// The first corner, snapped to pitch on each axis, is the point the building grows
			// from.
			leftBottom.X = Calc.Revise(leftBottom.X, pitch);
			leftBottom.Y = Calc.Revise(leftBottom.Y, pitch);
			leftBottom.Z = Calc.Revise(leftBottom.Z, pitch);

			Point vecX = rect.Vector;
			Point vecY = rect.YVector;
			Point pointD;

			// 矩形の幅はマイナスである場合
			Point offRight;
			Point subpoint = p2.Point - p1.Point;
			// When the second corner lies on the negative side of the rectangle direction, the
			// building grows the other way. The margin placed between the corner and the building
			// is then the right-hand one, correctGLWidth, instead of correctMeasureWidth.
			if (subpoint.ComponentsOfVector(rect.Vector) < 0)
			{
				vecX *= -1;
				offRight = (-rect.Vector) * correctGLWidth;
			}
			else
			{
				offRight = (rect.Vector) * correctMeasureWidth;
			}
			// 矩形の高さはマイナスである場合
			Point vector = rect.YVector;
			Point offTop;
			Point subpoint1 = p2.Point - p1.Point;
			// The height direction flips the same way, but no vertical margin is added.
			if (subpoint1.ComponentsOfVector(vector) < 0)
			{
				vecY *= -1;
			}

			// Centre = snapped first corner + half the width and half the height toward the second
			// corner + the margin on the first corner's side.
			offTop = vecY * rect.Height * 0.5;
			Point offLeft = vecX * rect.Width * 0.5;

			// 中心点
			pointD = leftBottom + offLeft + offTop + offRight;

			// 中心点を設定
			rect.Center = pointD;

			GC.KeepAlive(this);
			return rect;
		}


		/// <summary>
		/// シャフトを作図する
		/// </summary>
		/// <param name="rectBuilding">建家の矩形</param>
		/// <param name="layout">配置デバイス</param>
		/// <param name="viewport">ビューポート</param>
		bool CreateShaft(Rectangle rectBuilding, Layout layout, Viewport viewport)
		{
			// A new rectangle array is allocated on every call, one per shaft, and IsContainShaft
			// and the floor-line splitting in CreateSystemDiagram read the same array. Shafts are
			// placed only when there are three or more floors.
			int shaftNumberSub = panel.OutSideSetting.ShaftNumber;
			this.shaftRect = new Rectangle[shaftNumberSub];

			// 階段室を配置する
			if (this.panel.FloorCount > 2 && panel.OutSideSetting.ShaftNumber > 0)
			{
				if (this.panel.FloorCount > 2)
				{
					// Shafts span every band except the first floor's. The first centre works out
					// to the building centre + YVector × floorHeight[0] / 2, so each shaft reaches
					// from the end of band 0 to the far edge.
					double shaftHeight = rectBuilding.Height - this.floorHeight[0];

					for (int i = 0; i < panel.OutSideSetting.ShaftNumber; i++)
					{
						// 一つ目のみ処理が異なる
						if (i == 0)
						{
							Point offCenterOffsetY = rectBuilding.YVector * (rectBuilding.Height * 0.5 - this.floorHeight[0] - (shaftHeight * 0.5));
							// The first shaft starts one gap in from the building edge on the
							// negative-direction side. Example: width 180, gap 40, shaft 30: its
							// centre lies at -90 + 40 + 15 = -35 from the building centre, so it
							// spans -50 to -20.
							Point offCetnerOffsetX = rectBuilding.Vector * (rectBuilding.Width * 0.5 - this.shaftSectionWidth - (this.shaftWidth * 0.5));
							Point tmpCenter = rectBuilding.Center - offCetnerOffsetX - offCenterOffsetY;
							shaftRect[0].Center = tmpCenter;
						}
						// 二つ目以降
						else
						{
							// Each next shaft sits one shaft width plus one gap further along.
							// With the numbers above, the second spans 20 to 50, leaving a gap of
							// 40 at the far end.
							Point offShaft = rectBuilding.Vector * (this.shaftWidth + shaftSectionWidth);
							Point offCenter = shaftRect[i - 1].Center + offShaft;

							shaftRect[i].Center = offCenter;
						}
						shaftRect[i].Vector = rectBuilding.Vector;
						shaftRect[i].Normal = rectBuilding.Normal;
						shaftRect[i].Width = this.shaftWidth;
						shaftRect[i].Height = shaftHeight;

						// シャフトの辺を作図
						Entities.General.Line line = this.CreateLineEntity(layout, viewport, this.DesignPanel.Width);
						Point tmpBottomLeft = shaftRect[i].get_Edge(1);
						line.StartPoint = tmpBottomLeft;
						Point tmpBottomRight = shaftRect[i].get_Edge(2);
						line.EndPoint = tmpBottomRight;
						entities.Add(line);

						Entities.General.Line line2 = this.CreateLineEntity(layout, viewport, this.DesignPanel.Width);
						Point tmpTopLeft = shaftRect[i].get_Edge(3);
						line2.StartPoint = tmpTopLeft;
						Point tmpTopRight = shaftRect[i].get_Edge(0);
						line2.EndPoint = tmpTopRight;
						entities.Add(line2);

						Entities.General.Line line3 = this.CreateLineEntity(layout, viewport, this.DesignPanel.Width);
						Point tmpLeftBottom = shaftRect[i].get_Edge(1);
						line3.StartPoint = tmpLeftBottom;
						Point tmpLeftTop = shaftRect[i].get_Edge(0);
						line3.EndPoint = tmpLeftTop;
						entities.Add(line3);

						Entities.General.Line line4 = this.CreateLineEntity(layout, viewport, this.DesignPanel.Width);
						Point tmpRightBottom = shaftRect[i].get_Edge(2);
						line4.StartPoint = tmpRightBottom;
						Point tmpRightTop = shaftRect[i].get_Edge(3);
						line4.EndPoint = tmpRightTop;
						entities.Add(line4);
					}
				}

				GC.KeepAlive(this);
				// A return of true tells CreateSystemDiagram to split floor lines at the shafts.
				// With false, shaftRect stays allocated but the splitting is skipped.
				return true;
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 線要素を生成
		/// </summary>
		/// <param name="layout">配置デバイス</param>
		/// <param name="viewport">ビューポート</param>
		/// <param name="penWidth">ペンの太さ</param>
		private Entities.General.Line CreateLineEntity(Layout layout, Viewport viewport, short penWidth)
		{
			// 要素を新規で作成
			Entities.General.Line entity = (Entities.General.Line)this.CreateEntity(typeof(Entities.General.Line));

			// 共通のモードを設定
			entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);

			//線分の始点を計算
			Point start = new Point(0.0, 0.0, 0.0);
			// Both ends start at the origin; each caller sets StartPoint and EndPoint after
			// creation.
			entity.StartPoint = start;

			//線分の終点を計算
			Point end = new Point(0.0, 0.0, 0.0);
			entity.EndPoint = end;

			// レイヤーを設定
			entity.LayerID = this.GetLayerID();

			// 線要素を設定
			entity.PenColor = this.DesignPanel.Color;
			// The width comes from the caller: building lines pass DesignPanel.Width, while
			// dimension and ceiling lines pass widths from the text settings.
			entity.PenWidth = penWidth;
			entity.PenPattern = this.DesignPanel.Pattern;

			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		/// 矢印付き線要素を生成
		/// </summary>
		/// <param name="layout">配置デバイス</param>
		/// <param name="viewport">ビューポート</param>
		private LineArrowed CreateLineArrowedEntity(Layout layout, Viewport viewport)
		{
			// 要素を新規で作成
			LineArrowed entity = (LineArrowed)this.CreateEntity(typeof(LineArrowed));

			// 共通のモードを設定
			entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);

			//線分の始点を計算
			Point start = new Point(0.0, 0.0, 0.0);
			entity.StartPoint = start;

			//線分の終点を計算
			Point end = new Point(0.0, 0.0, 0.0);
			entity.EndPoint = end;

			// レイヤーを設定
			entity.LayerID = this.GetLayerID();

			// 線要素を設定
			entity.PenColor = this.DesignPanel.Color;
			// Dimension arrows take the dimension line width from the text settings rather than a
			// width passed in.
			entity.PenWidth = panel.TextSetting.LineWidthMeasure;
			entity.PenPattern = this.DesignPanel.Pattern;

			// StandardScale is the inverse of the viewport scale, else of the owning surface's
			// scale, else 1. Zero scales are skipped, so the division never runs on 0.
			if (viewport != null && viewport.TransformScale != 0)
			{
				entity.StandardScale = 1 / viewport.TransformScale;
			}
			else
			{
				if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0)
				{
					entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
				}
				else
				{
					entity.StandardScale = 1;
				}
			}

			// The arrow kinds and sizes are the same for every dimension arrow, with the end kind
			// and start kind set separately.
			entity.ArrowTypeE = (EdgeMark.Type)(short)0;
			entity.ArrowTypeS = (EdgeMark.Type)(short)4;
			entity.ArrowD = 1.5f;
			entity.ArrowL = 3.0f;
			entity.ArrowW = 2.0f;

			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		/// 文字要素を生成
		/// </summary>
		/// <param name="layout">配置デバイス</param>
		/// <param name="viewport">ビューポート</param>
		/// <param name="penWidth">線幅</param>
		/// <param name="fontSetting">文字の書式</param>
		private Text CreateTextEntity(Layout layout, Viewport viewport, short penWidth, SystemDiagramFontSetting fontSetting)
		{
			// 要素を新規で作成
			Text entity = (Text)this.CreateEntity(typeof(Text));

			// 共通のモードを設定
			entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);

			// レイヤーを設定
			entity.LayerID = this.GetLayerID();

			// 線要素を設定
			entity.PenColor = this.DesignPanel.Color;
			entity.PenWidth = penWidth;
			entity.PenPattern = this.DesignPanel.Pattern;

			// 書式を設定
			TextFormatSetting format = fontSetting.TextFormat;
			// The font properties are copied from the given setting, so dimension values and floor
			// names differ only in which setting the caller passes.
			entity.StandardScale = fontSetting.StandardScale;
			entity.FontName = format.FamilyName;
			entity.Bold = format.Bold;
			entity.Italic = format.Italic;
			entity.Size = format.TextSize;
			entity.FontRatio = format.Magnification;
			entity.CharVacancy = format.Space;
			entity.LineVacancy = format.LineSpace;
			entity.HorizontalMargin = format.LeftRightMargin;
			entity.VerticalMargin = format.TopBottomMargin;
			entity.Background = fontSetting.Background;

			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		/// 基準線を階段室で分割する
		/// </summary>
		/// <param name="shaft">階段室の矩形情報</param>
		/// <param name="baseLine">基準線</param>
		/// <param name="baseDivLine">分割される線(床と天井)</param>
		/// <param name="line">分割後の描画用の線</param>
		/// <param name="shaftLine">表示用のシャフト線</param>
		bool DivideLineWithShaft(Rectangle shaft, Line baseLine, ref Line baseDivLine, ref Line line, ref Line shaftLine)
		{
			// Cuts off the part of baseDivLine that lies before one shaft. baseLine is the full
			// uncut line, used only to find where it crosses shaft edges 1 and 3. baseDivLine is
			// the remainder still to draw and is moved forward past the shaft. line receives the
			// piece before the shaft, and shaftLine the span between the two crossings.
			Line line2 = new Line(Point.Empty, Point.Empty);
			bool result = true;
			Line edgeLine = shaft.get_EdgeLine(1);
			Line resultLine1 = new Line(Point.Empty, Point.Empty);
			baseLine.GetCrossPoint(edgeLine, ref resultLine1);
			line2.S = resultLine1.S;
			// When the first crossing lies on the remainder, the piece before it is returned and
			// the remainder now starts at the crossing. Example: a line from -90 to 90 whose edges
			// cross it at -50 and -20 returns -90..-50.
			if (baseDivLine.IsOnLine(resultLine1.S))
			{
				line.S = baseDivLine.S;
				line.E = resultLine1.S;
				baseDivLine.S = resultLine1.S;
			}
			else
			{
				Line line4 = new Line(baseDivLine.E, resultLine1.S);
				Point vector = line4.Vector;
				Point divVector = baseDivLine.Vector;
				// When the crossing lies off the remainder but beyond its end, the whole remainder
				// lies before the shaft and is returned. When it lies behind the remainder's
				// start, nothing is returned and the result is false.
				if (divVector.ComponentsOfVector(vector) > 0)
				{
					line = baseDivLine;
				}
				else
				{
					result = false;
				}
			}
			Line edgeLine2 = shaft.get_EdgeLine(3);
			Line resultLine2 = new Line(Point.Empty, Point.Empty);
			baseLine.GetCrossPoint(edgeLine2, ref resultLine2);
			line2.E = resultLine2.S;
			// A second crossing on the remainder moves its start past the shaft, to -20 in the
			// example. If instead the remainder ends inside the shaft span, it collapses to zero
			// length, and callers skip it through IsZeroLength.
			if (baseDivLine.IsOnLine(resultLine2.S))
			{
				baseDivLine.S = resultLine2.S;
			}
			else if (line2.IsOnLine(baseDivLine.E))
			{
				baseDivLine.E = baseDivLine.S;
			}
			// shaftLine is set from the two crossings whatever the result.
			Line line5 = new Line(resultLine1.S, resultLine2.S);
			shaftLine = line5;

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		///  系統図の作成
		/// </summary>
		/// <param name="p1">始点の指示点情報</param>
		/// <param name="p2">終点の指示点情報</param>
		void CreateSystemDiagram(SelectedPoint p1, SelectedPoint p2)
		{
			// Rebuilds everything from scratch on each call, on every cursor move and on the final
			// pick, replacing the entities and the per-floor arrays. Nothing is built when either
			// point is null.
			if (p1 != null && p2 != null)
			{
				// 要素を作成
				this.entities = new DbEntities();

				// 各階の高さを生成
				this.floorHeight = new double[panel.FloorCount];
				this.ceilingHeight = new double[panel.FloorCount];

				// 倍尺取得
				this.transformScale = 1;
				// The scale comes from the first corner's viewport, or is 1 when there is no
				// viewport or its scale is 0. Pitch and shaft width are panel sizes divided by it:
				// at scale 50, a pitch of 10 becomes 0.2.
				if (p1.Viewport != null && p1.Viewport.TransformScale != 0)
				{
					this.transformScale = p1.Viewport.TransformScale;
				}

				// ピッチ
				this.pitch = panel.GridSetting.PaperPitch / this.transformScale;

				// 各種パラメータを設定する
				shaftWidth = panel.ShaftWidthReviseUp / this.transformScale;			// 階段室とPSとEVの幅

				// 初期化する
				shaftSectionWidth = 0;
				// These widths are reset before CreateRectBuilding, which sets them only for the
				// options that are on. Their zero value keeps disabled margins out of later
				// offsets.
				widthMeasure = 0;
				widthGL = 0;

				// 建家の矩形を作成する
				Rectangle rectBuilding = CreateRectBuilding(p1, p2);

				// 分割ベース矩形の開始
				Point vector = rectBuilding.YVector * (rectBuilding.Height * 0.5);
				// leftTopOrg starts at mid-width on the building edge on the negative YVector
				// side. It moves one band per floor at the end of the loop, so floor 0 is drawn
				// first from that edge.
				Point leftTopOrg = rectBuilding.Center - vector;

				// 階層のシャフトを作図する
				bool existShaft = this.CreateShaft(rectBuilding, p1.Layout, p1.Viewport);

				// 各階層ごとに矩形を計算して線を作図する
				for (int i = 0; i < panel.FloorCount; i++)
				{
					// gls is this floor's width (-1 for None) and glsRight the previous floor's
					// width. The floor line later uses the wider of the two floors it separates.
					double gls = GetFloorWidth(i, rectBuilding.Width);
					double glsLeft = gls;

					SystemDiagramCreatePanel.FloorGroupList nowFloorGroup = panel.GetFloorGroup(i);
					SystemDiagramCreatePanel.FloorGroupList preFloorGroup = panel.GetFloorGroup(i - 1);

					double glsRight = GetFloorWidth(i - 1, rectBuilding.Width);

					// Ceiling lines are drawn only for Normal floors with a positive width, and
					// only when ceilings are enabled.
					bool drawCeiling = this.panel.OutSideSetting.IsDrawCeiling && nowFloorGroup == SystemDiagramCreatePanel.FloorGroupList.Normal && gls > 0 ? true : false;

					// 現在の階層の幅が０より大きく階層の高さが０ではない
					if (this.floorHeight[i] != 0 && gls > 0)
					{
						// The left side line runs from the band start at -gls/2 up by this floor's
						// height.
						Point centerToLeft = rectBuilding.YVector * this.floorHeight[i];
						double sglsLeftHalf = glsLeft * 0.5;
						Point glVectorLeft = rectBuilding.Vector * sglsLeftHalf;
						Point lineStartLeft = leftTopOrg - glVectorLeft + centerToLeft;
						Point glVectorLeftBottom = rectBuilding.Vector * sglsLeftHalf;

						Point lineStartLeftBottom = leftTopOrg - glVectorLeftBottom;
						Line tmpline = new Line(lineStartLeftBottom, lineStartLeft);
						Line sideLine = tmpline;
						// For floors after the first, a side line lying on or inside a shaft is
						// left out, because the shaft outline already covers it.
						if (i <= 0 || !IsContainShaft(shaftRect, tmpline))
						{
							Viewport tmpvarViewport = p1.Viewport;
							Layout tmpvarLayout = p1.Layout;
							Entities.General.Line tmpEntity = CreateLineEntity(tmpvarLayout, tmpvarViewport, DesignPanel.Width);
							tmpEntity.StartPoint = sideLine.S;
							tmpEntity.EndPoint = sideLine.E;
							entities.Add(tmpEntity);
						}

						Point centerToLeft2 = rectBuilding.YVector * floorHeight[i];
						double sglsLeftHalf2 = glsLeft * 0.5;
						Point glVectorLeft2 = rectBuilding.Vector * sglsLeftHalf2;
						// The right side line is the mirror at +gls/2 and goes through the same
						// shaft test.
						Point lineStartLeft2 = leftTopOrg + glVectorLeft2 + centerToLeft2;
						Point glVectorLeftBottom2 = rectBuilding.Vector * sglsLeftHalf2;

						Point lineStartLeftBottom2 = leftTopOrg + glVectorLeftBottom2;
						Line tmpline2 = new Line(lineStartLeftBottom2, lineStartLeft2);
						sideLine = tmpline2;
						if (i <= 0 || !IsContainShaft(shaftRect, tmpline2))
						{
							Viewport tmpvarViewport2 = p1.Viewport;
							Layout tmpvarLayout2 = p1.Layout;
							Entities.General.Line tmpEntity = CreateLineEntity(tmpvarLayout2, tmpvarViewport2, DesignPanel.Width);
							tmpEntity.StartPoint = sideLine.S;
							tmpEntity.EndPoint = sideLine.E;
							entities.Add(tmpEntity);
						}
					}

					// 一つ上の階層により小さい場合は一つ上の階層にあわせる
					if (glsLeft < glsRight)
					{
						glsLeft = glsRight;
					}
					// 両方0の場合は矩形の幅にあわせる
					else if (glsLeft == 0 && glsRight == 0)
					{
						glsLeft = rectBuilding.Width;
					}

					// 床線
					double glsLeftHalf = glsLeft * 0.5;
					Point glVectorLeft1 = rectBuilding.Vector * glsLeftHalf;
					// The floor line runs from -glsLeft/2 to +glsLeft/2 at the start of this band.
					Point lineStartLeft1 = leftTopOrg + glVectorLeft1;
					Point glVectorLeftBottom1 = rectBuilding.Vector * glsLeftHalf;
					Point lineStartLeftBottom1 = leftTopOrg - glVectorLeftBottom1;
					Line tmpline3 = new Line(lineStartLeftBottom1, lineStartLeft1);
					Line floorLine = tmpline3;

					// 天井線
					double rightCorrect = gls * 0.5;
					Point glVectorRight1 = rectBuilding.Vector * rightCorrect;
					Point lineStartRight = leftTopOrg + glVectorRight1;
					Point glVectorRightBottom = rectBuilding.Vector * rightCorrect;
					Point lineStartRightBottom = leftTopOrg - glVectorRightBottom;
					Line tmpline4 = new Line(lineStartRightBottom, lineStartRight);
					Line containsShaft = tmpline4;

					// シャフトとの交差処理
					// シャフトがあり最初の階層ではない場合に判定する
					if (existShaft && i > 0)
					{
						// For floors after the first, each shaft in turn cuts the floor line.
						// floorLine shrinks to the part after the last shaft handled, while
						// tmpline3, the uncut line, keeps supplying the crossing points.
						for (int shaftNumber = 0; shaftNumber < panel.OutSideSetting.ShaftNumber; shaftNumber++)
						{
							Line newLeft = new Line(Point.Empty, Point.Empty);
							Line containsShaftLeft = new Line(Point.Empty, Point.Empty);
							// 分割したかどうか
							if (this.DivideLineWithShaft(shaftRect[shaftNumber], tmpline3, ref floorLine, ref newLeft, ref containsShaftLeft))
							{
								// Floor pieces are skipped only when this floor is Shaft or Top
								// and the previous floor is Shaft.
								if ((nowFloorGroup != SystemDiagramCreatePanel.FloorGroupList.Shaft && nowFloorGroup != SystemDiagramCreatePanel.FloorGroupList.Top)
									|| preFloorGroup != SystemDiagramCreatePanel.FloorGroupList.Shaft)
								{
									Viewport tmpvarViewport3 = p1.Viewport;
									Layout tmpvarLayout3 = p1.Layout;
									Entities.General.Line tmpEntity = CreateLineEntity(tmpvarLayout3, tmpvarViewport3, DesignPanel.Width);
									tmpEntity.StartPoint = newLeft.S;
									tmpEntity.EndPoint = newLeft.E;
									entities.Add(tmpEntity);
								}
							}

							// シャフト階の場合はシャフト側の表示を行う
							if (nowFloorGroup == SystemDiagramCreatePanel.FloorGroupList.Shaft || preFloorGroup == SystemDiagramCreatePanel.FloorGroupList.Shaft)
							{
								// Where either adjoining floor is a Shaft floor, the segment
								// inside each shaft is drawn as well.
								if (!containsShaftLeft.IsZeroLength())
								{
									Viewport tmpvarViewport4 = p1.Viewport;
									Layout tmpvarLayout4 = p1.Layout;
									Entities.General.Line tmpEntity = CreateLineEntity(tmpvarLayout4, tmpvarViewport4, DesignPanel.Width);
									tmpEntity.StartPoint = containsShaftLeft.S;
									tmpEntity.EndPoint = containsShaftLeft.E;
									entities.Add(tmpEntity);
								}
							}

							// 天井の場合の追加の天井線処理
							if (drawCeiling)
							{
								Line ceilingLine = new Line(Point.Empty, Point.Empty);
								// The ceiling line is cut by the same shaft, and each piece before
								// a shaft is drawn lifted by ceilingHeight[i]. What remains in
								// containsShaft is drawn after the loop.
								this.DivideLineWithShaft(shaftRect[shaftNumber], tmpline4, ref containsShaft, ref ceilingLine, ref containsShaftLeft);

								short penWidth = this.panel.TextSetting.LineWidthCeiling;

								Entities.General.Line lineEntity = this.CreateLineEntity(p1.Layout, p1.Viewport, penWidth);
								Point tmpPoint1in7 = ceilingLine.S + rectBuilding.YVector * ceilingHeight[i];
								lineEntity.StartPoint = tmpPoint1in7;
								Point tmpPoint2in7 = ceilingLine.E + rectBuilding.YVector * ceilingHeight[i];
								lineEntity.EndPoint = tmpPoint2in7;
								entities.Add(lineEntity);
							}
						}
					}

					// 床線と天井線を作図
					if ((nowFloorGroup != SystemDiagramCreatePanel.FloorGroupList.Shaft && nowFloorGroup != SystemDiagramCreatePanel.FloorGroupList.Top) || preFloorGroup != SystemDiagramCreatePanel.FloorGroupList.Shaft)
					{
						// The piece left after the last shaft, or the whole line when there are no
						// shafts, follows the same group rule as the pieces.
						if (!floorLine.IsZeroLength())
						{
							Viewport tmpvarViewport5 = p1.Viewport;
							Layout tmpvarLayout5 = p1.Layout;
							Entities.General.Line tmpEntity = CreateLineEntity(tmpvarLayout5, tmpvarViewport5, DesignPanel.Width);
							tmpEntity.StartPoint = floorLine.S;
							tmpEntity.EndPoint = floorLine.E;
							entities.Add(tmpEntity);
						}

						// 天井線
						if (drawCeiling && !containsShaft.IsZeroLength())
						{
							short penWidth = this.panel.TextSetting.LineWidthCeiling;

							Entities.General.Line lineEntity = this.CreateLineEntity(p1.Layout, p1.Viewport, penWidth);
							Point tmpPoint1in9 = containsShaft.S + rectBuilding.YVector * ceilingHeight[i];
							lineEntity.StartPoint = tmpPoint1in9;
							Point tmpPoint2in9 = containsShaft.E + rectBuilding.YVector * ceilingHeight[i];
							lineEntity.EndPoint = tmpPoint2in9;
							entities.Add(lineEntity);
						}
					}

					// 寸法処理を行う場所(寸法描画有無の設定)
					double correctMeasureY = Calc.Revise(5.0 / this.transformScale, pitch);
					// 寸法を描画する
					if (this.panel.OutSideSetting.IsDrawMeasure)
					{
						// 左側に寸法を表示するとき
						if (this.panel.OutSideSetting.IsDrawMeasureLeft)
						{
							// 始点と終点、中間点を設定
							Point tmpvarBetween = rectBuilding.Vector * rectBuilding.Width * 0.5;
							// Left dimensions are anchored at the building's negative-direction
							// edge, at the start of this band.
							Point tmpBetweenLeft = leftTopOrg - tmpvarBetween;

							// 外側の寸法線の作成
							Entities.General.LineArrowed outsideLeft = CreateLineArrowedEntity(p1.Layout, p1.Viewport);

							// 矩形を元に外側の線を作成
							Point originPoints = rectBuilding.Vector * widthMeasure;
							// The arrow runs from widthMeasure outside the edge to correctMeasureY
							// short of it, marking the level where the band starts.
							Point left0 = tmpBetweenLeft - originPoints;

							Point glVectorLeft = rectBuilding.Vector * correctMeasureY;
							Point left1 = tmpBetweenLeft - glVectorLeft;
							outsideLeft.StartPoint = left0;
							outsideLeft.EndPoint = left1;
							entities.Add(outsideLeft);

							// 外側の線を作成しているかどうか
							if (!Calc.IsNearZero(floorHeight[i]))
							{
								short penWidth = this.panel.TextSetting.LineWidthMeasure;
								// For a band with height, a vertical dimension line at the outer
								// position spans the band.
								Entities.General.Line line5 = CreateLineEntity(p1.Layout, p1.Viewport, penWidth);
								Point left5 = rectBuilding.Vector * widthMeasure;
								Point left3 = tmpBetweenLeft - left5;
								line5.StartPoint = left3;
								Point glVectorLeft5 = rectBuilding.YVector * floorHeight[i];
								Point left5a = rectBuilding.Vector * widthMeasure;
								Point left4 = tmpBetweenLeft - left5a + glVectorLeft5;
								line5.EndPoint = left4;
								entities.Add(line5);

								SystemDiagramFontSetting fontSettingTemp = this.panel.TextSetting.MeasureFontSetting;
								short penWidth3 = this.panel.TextSetting.LineWidthMeasure;
								Text outsideViewLeft = CreateTextEntity(p1.Layout, p1.Viewport, penWidth3, fontSettingTemp);
								outsideViewLeft.Vector = rectBuilding.YVector;
								// The value text runs along the band, centred on the dimension
								// line. It shows the panel height rather than the drawn length:
								// 3500 prints as 3,500.
								Point zLeft = Point.Cross(rectBuilding.YVector, -rectBuilding.Vector);
								outsideViewLeft.Normal = zLeft;
								outsideViewLeft.BaseAlignment = DRW.Text.Alignment.Top;

								Point centerLeft0 = line5.MiddlePoint;
								outsideViewLeft.BasePoint = centerLeft0;
								outsideViewLeft.StringFormat = string.Format("{0:#,##0}", panel.get_FloorHeight(i));
								entities.Add(outsideViewLeft);
							}

							// 範囲内にある場合は区画名称を表示する
							if (i < this.panel.FloorCount)
							{
								// The floor name sits at the outer end of the arrow, level with
								// the band start.
								SystemDiagramFontSetting fontSettingTemp = this.panel.TextSetting.FloorNameFontSetting;
								short penWidth2 = this.panel.TextSetting.LineWidthMeasure;
								Text outsideViewLeftName = CreateTextEntity(p1.Layout, p1.Viewport, penWidth2, fontSettingTemp);
								outsideViewLeftName.Vector = rectBuilding.Vector;
								Point zLeft = Point.Cross(rectBuilding.Vector, rectBuilding.YVector);
								outsideViewLeftName.Normal = zLeft;
								Point vector2 = rectBuilding.Vector * widthMeasure;
								Point left = tmpBetweenLeft - vector2;
								outsideViewLeftName.BasePoint = left;
								outsideViewLeftName.StringFormat = this.panel.get_FloorName(i);
								entities.Add(outsideViewLeftName);
							}
						}

						// 右側に寸法を表示するとき
						if (this.panel.OutSideSetting.IsDrawMeasureRight)
						{
							// 始点と終点、中間点を設定
							Point tmpvarOffCenter = rectBuilding.Vector * rectBuilding.Width * 0.5;
							// The right side mirrors the left across the building, with the text
							// direction reversed.
							Point tmpBetweenRight = leftTopOrg + tmpvarOffCenter;

							// 外側の寸法線の作成
							Entities.General.LineArrowed outsideRight = CreateLineArrowedEntity(p1.Layout, p1.Viewport);

							// 矩形を元に外側の線を作成
							Point rightstart0 = rectBuilding.Vector * widthMeasure;
							Point right0 = tmpBetweenRight + rightstart0;

							Point glVectorRight = rectBuilding.Vector * correctMeasureY;
							Point right1 = tmpBetweenRight + glVectorRight;
							outsideRight.StartPoint = right0;
							outsideRight.EndPoint = right1;
							entities.Add(outsideRight);

							// 外側の線を作成しているかどうか
							if (!Calc.IsNearZero(floorHeight[i]))
							{
								short penWidth = this.panel.TextSetting.LineWidthMeasure;
								Entities.General.Line outsidelineRight = CreateLineEntity(p1.Layout, p1.Viewport, penWidth);
								Point tmpvarVector = rectBuilding.Vector * widthMeasure;
								Point right5 = tmpBetweenRight + tmpvarVector;
								outsidelineRight.StartPoint = right5;
								Point glVectorRight5 = rectBuilding.YVector * floorHeight[i];
								Point rightendstart0 = rectBuilding.Vector * widthMeasure;
								Point right4 = tmpBetweenRight + rightendstart0 + glVectorRight5;
								outsidelineRight.EndPoint = right4;
								entities.Add(outsidelineRight);

								SystemDiagramFontSetting fontSettingTemp = this.panel.TextSetting.MeasureFontSetting;
								short penWidth4 = this.panel.TextSetting.LineWidthMeasure;
								Text outsideViewRight = CreateTextEntity(p1.Layout, p1.Viewport, penWidth4, fontSettingTemp);
								outsideViewRight.Vector = -rectBuilding.YVector;
								Point zRight = Point.Cross(-rectBuilding.YVector, rectBuilding.Vector);
								outsideViewRight.Normal = zRight;
								outsideViewRight.BaseAlignment = DRW.Text.Alignment.Top;
								Point centerRight0 = outsidelineRight.MiddlePoint;
								outsideViewRight.BasePoint = centerRight0;
								outsideViewRight.StringFormat = string.Format("{0:#,##0}", panel.get_FloorHeight(i));
								entities.Add(outsideViewRight);
							}

							// 範囲内にある場合は区画名称を表示する
							if (i < this.panel.FloorCount)
							{
								SystemDiagramFontSetting fontSettingTemp = this.panel.TextSetting.FloorNameFontSetting;
								short penWidth2 = this.panel.TextSetting.LineWidthMeasure;
								Text outsideViewRightName = CreateTextEntity(p1.Layout, p1.Viewport, penWidth2, fontSettingTemp);
								outsideViewRightName.Vector = rectBuilding.Vector;
								Point zRight = Point.Cross(rectBuilding.Vector, rectBuilding.YVector);
								outsideViewRightName.Normal = zRight;
								// Unlike the left name, the right name is placed at the arrow's
								// inner end, correctMeasureY from the edge.
								Point vector2 = rectBuilding.Vector * correctMeasureY;
								Point right = tmpBetweenRight + vector2;
								outsideViewRightName.BasePoint = right;
								outsideViewRightName.StringFormat = this.panel.get_FloorName(i);
								entities.Add(outsideViewRightName);
							}
						}

					}

					// 下側基準で階層分移行
					Point vector3 = rectBuilding.YVector * floorHeight[i];
					// Steps to the next band. The last row's height is 0, so its lines lie on the
					// far edge.
					leftTopOrg = leftTopOrg + vector3;
				}

				// GLライン
				if (this.panel.OutSideSetting.IsDrawGL)
				{
					// numbers is how many bands lie below the GL base floor. With FloorCount 5 and
					// GLBaseFloorNumber 1 from OnStart, 5 - 1 - 1 = 3, which is the baseFloorIndex
					// found there.
					int numbers = (-1 - this.panel.OutSideSetting.GLBaseFloorNumber);
					numbers = this.panel.FloorCount + numbers;

					// 基準階ズレを計算(少数が入る可能性もあり初期化)
					double glDepValue = 0;

					// 初期化を行う
					double baseFloorDiffToGL = 0;

					// 階高の合計値が0では無いこと
					if (!Calc.IsNearZero(panel.FloorTotalHeight))
					{
						double posibleGL = System.Math.Abs(panel.OutSideSetting.GLBaseFloorDiff);
						double hostGL = posibleGL / panel.FloorTotalHeight;
						// The GL offset is scaled the same way as the floor heights: drawn height
						// 310, offset 500 and total 7000 give 22.1, rounded up to 30 with pitch
						// 10. The sign is restored below.
						baseFloorDiffToGL = SystemDiagramCreatePanel.ReviseUp(rectBuilding.Height * hostGL, pitch);
					}
					// 階高の合計値がすべて0である場合
					else
					{
						baseFloorDiffToGL = SystemDiagramCreatePanel.ReviseUp(rectBuilding.Height, pitch);
					}

					// マイナスの場合は符号を反転する
					if (panel.OutSideSetting.GLBaseFloorDiff < 0)
					{
						baseFloorDiffToGL = baseFloorDiffToGL * -1;
					}

					// floorHeightには最下行の場合は0が入っていることに十分注意が必要
					glDepValue = baseFloorDiffToGL * -1;

					for (int i = 0; i < numbers; i++)
					{
						glDepValue = floorHeight[i] + glDepValue;
					}
					// 始点と終点、中間点を設定
					Point tmpvarOffCetner = rectBuilding.YVector * (glDepValue - rectBuilding.Height * 0.5);

					Point tmpOffLeft1 = rectBuilding.Vector * rectBuilding.Width * 0.5;
					// The left GL line starts outside the building by widthGL, plus widthMeasure
					// when left dimensions are shown, and ends at the building edge.
					Point tmpLeftStart = rectBuilding.Center - tmpOffLeft1 + tmpvarOffCetner;

					// 幅を設定
					double tmpCorrectGLWidthhalf10 = widthGL;

					// gl線の始点を計算(GLからモデル線)
					if (this.panel.OutSideSetting.IsDrawMeasure && this.panel.OutSideSetting.IsDrawMeasureLeft)
					{
						tmpCorrectGLWidthhalf10 = widthMeasure + tmpCorrectGLWidthhalf10;
					}

					Point tmpLeftStartVector = rectBuilding.Vector * tmpCorrectGLWidthhalf10;
					tmpLeftStart -= tmpLeftStartVector;

					// 外枠の線を作成
					Viewport tmpvarViewport6 = p1.Viewport;
					Layout tmpvarLayout6 = p1.Layout;
					Entities.General.Line outsideLeft = CreateLineEntity(tmpvarLayout6, tmpvarViewport6, DesignPanel.Width);
					outsideLeft.StartPoint = tmpLeftStart;
					Point tmpvarUnnamed = rectBuilding.Vector * tmpCorrectGLWidthhalf10;
					Point tmpLeftend = tmpLeftStart + tmpvarUnnamed;
					outsideLeft.EndPoint = tmpLeftend;
					entities.Add(outsideLeft);

					// 始点と終点、中間点を設定
					Point tmpCenterRight = rectBuilding.Center + rectBuilding.Vector * rectBuilding.Width * 0.5 + rectBuilding.YVector * (glDepValue - rectBuilding.Height * 0.5);

					// 幅を設定
					double tmpCorrectGLWidthhalf20 = widthGL;

					// gl線の始点を計算(gl側から終点)
					// 寸法表示がオンの場合は寸法の幅を加える
					if (this.panel.OutSideSetting.IsDrawMeasure && this.panel.OutSideSetting.IsDrawMeasureRight)
					{
						// The right GL line is the mirror, widened by widthMeasure when right
						// dimensions are shown.
						tmpCorrectGLWidthhalf20 = widthGL + widthMeasure;
					}

					Point tmpRightStart = rectBuilding.Vector * tmpCorrectGLWidthhalf20;
					tmpCenterRight += tmpRightStart;

					// 外枠の線を作成
					Viewport tmpvarViewport7 = p1.Viewport;
					Layout tmpvarLayout7 = p1.Layout;
					Entities.General.Line outsideRight = CreateLineEntity(tmpvarLayout7, tmpvarViewport7, DesignPanel.Width);
					outsideRight.StartPoint = tmpCenterRight;
					Point tmpUnnamed = rectBuilding.Vector * tmpCorrectGLWidthhalf20;
					Point tmpLeftC = tmpCenterRight - tmpUnnamed;
					outsideRight.EndPoint = tmpLeftC;
					entities.Add(outsideRight);

					// 基準階ズレを描画する
					if (!((ValleLia.Math.Calc.IsNearZero(this.panel.OutSideSetting.GLBaseFloorDiff) || this.panel.OutSideSetting.IsDrawMeasure == false)))
					{
						// The offset dimension appears only when dimensions are on and the offset
						// is not near zero, and only on each side whose dimensions are enabled.
						if (this.panel.OutSideSetting.IsDrawMeasureLeft)
						{
							// 左側
							SystemDiagramFontSetting tmpFontSetting = this.panel.TextSetting.MeasureFontSetting;
							short penWidth = this.panel.TextSetting.LineWidthMeasure;
							Text textEntityGL = CreateTextEntity(p1.Layout, p1.Viewport, penWidth, tmpFontSetting);
							textEntityGL.Vector = rectBuilding.Vector;
							Point zLeft = Point.Cross(rectBuilding.Vector, rectBuilding.YVector);
							textEntityGL.Normal = zLeft;
							// The GL label sits at the outer end of the GL line, with default
							// alignment on the left and RightTop on the right.
							textEntityGL.BasePoint = tmpLeftStart;
							textEntityGL.StringFormat = "GL";
							entities.Add(textEntityGL);

							short penWidth2 = this.panel.TextSetting.LineWidthMeasure;
							Entities.General.Line outsideViewLeft = CreateLineEntity(p1.Layout, p1.Viewport, penWidth2);
							Point left5 = rectBuilding.Vector * widthGL * 0.75;
							// The vertical offset line stands three quarters of widthGL in from
							// the outer end and rises by baseFloorDiffToGL, so a negative offset
							// points it the other way.
							Point left3 = tmpLeftStart + left5;
							outsideViewLeft.StartPoint = left3;
							Point glVectorLeft5 = rectBuilding.YVector * baseFloorDiffToGL;
							Point left5a = rectBuilding.Vector * widthGL * 0.75;
							Point left4 = tmpLeftStart + left5a + glVectorLeft5;
							outsideViewLeft.EndPoint = left4;
							entities.Add(outsideViewLeft);

							short penWidth3 = this.panel.TextSetting.LineWidthMeasure;
							Entities.General.Line CalcGLOffLine = CreateLineEntity(p1.Layout, p1.Viewport, penWidth3);
							Point glVectorLeft1 = rectBuilding.YVector * baseFloorDiffToGL;
							Point left2 = rectBuilding.Vector * widthGL * 0.75;
							Point left1 = tmpLeftStart + left2 + glVectorLeft1;
							CalcGLOffLine.StartPoint = left1;
							Point glVectorLeft = rectBuilding.YVector * baseFloorDiffToGL;
							Point lineEndLeft = rectBuilding.Vector * widthGL;
							Point left0 = tmpLeftStart + lineEndLeft + glVectorLeft;
							CalcGLOffLine.EndPoint = left0;

							SystemDiagramFontSetting fontSettingMeasure = this.panel.TextSetting.MeasureFontSetting;
							Viewport tmpvarViewport8 = p1.Viewport;
							Layout tmpvarLayout8 = p1.Layout;
							Text outsideViewLeft1 = CreateTextEntity(tmpvarLayout8, tmpvarViewport8, DesignPanel.Width, fontSettingMeasure);
							outsideViewLeft1.Vector = rectBuilding.YVector;
							Point zLeft1 = Point.Cross(rectBuilding.YVector, -rectBuilding.Vector);
							outsideViewLeft1.Normal = zLeft1;
							outsideViewLeft1.BaseAlignment = DRW.Text.Alignment.Top;

							Point centerLeft = outsideViewLeft.MiddlePoint;
							outsideViewLeft1.BasePoint = centerLeft;
							// The text shows the absolute panel offset, not the drawn length.
							outsideViewLeft1.StringFormat = string.Format("{0:#,##0}", System.Math.Abs(this.panel.OutSideSetting.GLBaseFloorDiff));
							entities.Add(outsideViewLeft1);
						}

						if (this.panel.OutSideSetting.IsDrawMeasureRight)
						{
							// 右側
							SystemDiagramFontSetting tmpFontSetting = this.panel.TextSetting.MeasureFontSetting;
							short penWidth = this.panel.TextSetting.LineWidthMeasure;
							Text textEntityGL = CreateTextEntity(p1.Layout, p1.Viewport, penWidth, tmpFontSetting);
							textEntityGL.Vector = rectBuilding.Vector;
							Point zRight = Point.Cross(rectBuilding.Vector, rectBuilding.YVector);
							textEntityGL.Normal = zRight;
							textEntityGL.BaseAlignment = DRW.Text.Alignment.RightTop;
							textEntityGL.BasePoint = tmpCenterRight;
							textEntityGL.StringFormat = "GL";
							entities.Add(textEntityGL);

							short penWidth2 = this.panel.TextSetting.LineWidthMeasure;
							Entities.General.Line outsideViewLeft = CreateLineEntity(p1.Layout, p1.Viewport, penWidth2);
							Point left5 = rectBuilding.Vector * widthGL * 0.75;
							Point left3 = tmpCenterRight - left5;
							outsideViewLeft.StartPoint = left3;
							Point glVectorLeft5 = rectBuilding.YVector * baseFloorDiffToGL;
							Point left5a = rectBuilding.Vector * widthGL * 0.75;
							Point left4 = tmpCenterRight - left5a + glVectorLeft5;
							outsideViewLeft.EndPoint = left4;
							entities.Add(outsideViewLeft);

							short penWidth3 = this.panel.TextSetting.LineWidthMeasure;
							Entities.General.Line outsideTmpLine = CreateLineEntity(p1.Layout, p1.Viewport, penWidth3);
							Point glVectorLeft1 = rectBuilding.YVector * baseFloorDiffToGL;
							Point left2 = rectBuilding.Vector * widthGL * 0.75;
							Point left1 = tmpCenterRight - left2 + glVectorLeft1;
							outsideTmpLine.StartPoint = left1;
							Point glVectorLeft = rectBuilding.YVector * baseFloorDiffToGL;
							Point lineEndLeft = rectBuilding.Vector * widthGL;
							Point left0 = tmpCenterRight - lineEndLeft + glVectorLeft;
							outsideTmpLine.EndPoint = left0;

							SystemDiagramFontSetting fontSettingMeasure = this.panel.TextSetting.MeasureFontSetting;
							Viewport tmpvarViewport9 = p1.Viewport;
							Layout tmpvarLayout9 = p1.Layout;
							Text outsideViewLeft1 = CreateTextEntity(tmpvarLayout9, tmpvarViewport9, DesignPanel.Width, fontSettingMeasure);
							outsideViewLeft1.Vector = -rectBuilding.YVector;
							Point zLeft1 = Point.Cross(-rectBuilding.YVector, rectBuilding.Vector);
							outsideViewLeft1.Normal = zLeft1;
							outsideViewLeft1.BaseAlignment = DRW.Text.Alignment.Top;

							Point centerLeft = outsideViewLeft.MiddlePoint;
							outsideViewLeft1.BasePoint = centerLeft;
							outsideViewLeft1.StringFormat = string.Format("{0:#,##0}", System.Math.Abs(this.panel.OutSideSetting.GLBaseFloorDiff));
							entities.Add(outsideViewLeft1);

						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///  階層の設定情報を取得
		/// </summary>
		/// <param name="floorSetting">階層ごとの設定情報</param>
		/// <param name="baseFloorIndex">基準階層のインデックス</param>
		void GetFloorSetting(ref List<SystemDiagramColumnFormatSetting> floorSetting, ref int baseFloorIndex)
		{
			// Always starts a new list, so a missing height table leaves the caller with no floors
			// and baseFloorIndex unchanged.
			floorSetting = new List<SystemDiagramColumnFormatSetting>();

			// 階高設定の情報
			if (this.FloorHeightSetting != null)
			{
				int index = 0;
				var rows = new List<double>();
				foreach (FloorHeightSetting.FloorData i in this.FloorHeightSetting)
				{
					var pattern = new SystemDiagramColumnFormatSetting();
					pattern.FloorName = i.Name;
					pattern.FloorHeight = 0;
					// Every floor starts as Full width with height 0; the second loop fills in the
					// real heights from the collected row values.
					pattern.FloorWidthClass = SystemDiagramCreatePanel.FloorWidthClassList.Full;
					floorSetting.Add(pattern);
					rows.Add(i.Height);

					if (i.Height == 0)
					{
						// baseFloorIndex ends on the last row whose value is exactly 0; when no
						// row has 0, it keeps its incoming value.
						baseFloorIndex = index;
					}

					index++;
				}

				// 階層がない場合は終了
				if (floorSetting.Count <= 0)
				{
					GC.KeepAlive(this);
					return;
				}

				// 行の高さを取得
				for (int i = 0; i < floorSetting.Count; i++)
				{
					// 最後の階層の階高は0とする
					if (i == floorSetting.Count - 1)
					{
						floorSetting[i].FloorHeight = 0;
					}
					// 他の階高は次の階層との高さの差を取る
					else
					{
						// Example: row values 0, 3500 and 7000 give heights 3500, 3500 and 0, and
						// baseFloorIndex 0.
						double btmFloorHeight = rows[i + 1];
						double topFloorHeight = rows[i];
						// A floor's height is the rise to the next row up: the rows run bottom to
						// top, as the database keeps its floors, and the top row gets 0 above.
						double tmpFloorHeight = btmFloorHeight - topFloorHeight;
						floorSetting[i].FloorHeight = tmpFloorHeight;
					}
				}

				// 最後の階層は表示しない
				int lastIndex = floorSetting.Count - 1;
				// The top row only closes the building, so it has no width.
				floorSetting[lastIndex].FloorWidthClass = SystemDiagramCreatePanel.FloorWidthClassList.None;

				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// パネルが表示前にリサイブの処理
		/// </summary>
		void OnShowDialogEvent(object sender, EventArgs e)
		{
			// Before the dialog opens, the pen widths and the current building line width go into
			// the panel. The layer's pen width is used when the current layer is found, else the
			// layer panel default.
			this.panel.Widths = this.Widths;
			this.panel.TextSetting.LineWidthBuilding = this.DesignPanel.Width;
			ValleLia.Drawing.Layer layer = this.Layers.FindLayer(this.GetLayerID());
			if (layer != null)
			{
				this.panel.LayerWidth = layer.PenWidth;
			}
			else
			{
				this.panel.LayerWidth = (short)this.LayerPanel.DefaultLayerPenWidth;
			}


			GC.KeepAlive(this);
		}

		/// <summary>
		/// パネルが表示後にリサイブの処理
		/// </summary>
		void OnCloseDialogEvent(object sender, EventArgs e)
		{
			// After the dialog closes, the building width chosen there becomes the design panel
			// width, which CreateSystemDiagram passes to the building and shaft lines.
			short tmpWidth = this.panel.TextSetting.LineWidthBuilding;
			this.DesignPanel.Width = tmpWidth;
			GC.KeepAlive(this);
		}
	}
}
