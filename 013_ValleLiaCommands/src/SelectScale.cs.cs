/*
 * Runs a three-pick scale input: first the center, then a reference point standing for a factor of
 * 1, then a point whose projected distance sets the factor. After two picks, each pointer move
 * maps the points to paper through the first pick's viewport and projects the pointer onto the
 * center–reference line. The resulting ratio goes into the shared tempScaleItem, which OnMovePoint
 * reports to the Command. The third pick sends a copy of that item through OnSelectScale and
 * clears the picks. DrawWindowRubber draws the reference line and the projection, while revise,
 * hold and the crosshair are switched off.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Commands
{
	/// <summary>
	/// 座標値の入力を行うクラスです。
	/// </summary>
	public class SelectScale : SelectPointBase
	{
		#region 定数・列挙子の定義
#pragma warning disable 1591
		/// <summary>
		/// Divided by drawingPanel.Scale wherever it sizes the tick, arch and corner marks. For
		/// example, with Scale 2 each tick arm is 5 units long.
		/// </summary>
		const double RubberMarkSize = 10;
#pragma warning restore 1591
		#endregion

		#region メンバー変数の定義

		/// <summary>
		/// 座標入力モード
		/// </summary>
		DrawingMode drawingMode;
		/// <summary>
		/// 仮の拡大描画情報
		/// </summary>
		SelectedScale tempScaleItem;
		/// <summary>
		/// 仮の拡大情報が有効か
		/// </summary>
		bool tempScaleItemEnable;
		/// <summary>
		/// 仮の始点情報
		/// </summary>
		SelectedPoint lastTempPoint;
		#endregion

		#region コンストラクタ・デストラクタ

		/// <summary>
		/// SelectScale クラスの新しいインスタンスを初期化します。
		/// </summary>
		public SelectScale()
		{
			// Both objects are created once and then overwritten in place on every move, so a
			// receiver of OnMoveScale that keeps the reference sees later values.
			this.tempScaleItem	= new SelectedScale();
			this.lastTempPoint = new SelectedPoint();
		}
		#endregion

		#region プロパティの定義

		/// <summary>
		/// これまで指定された最初のパースペクティブを取得します。
		/// </summary>
		protected override Viewport ViewportToSearch
		{
			get
			{
				// Every later pick is searched in the viewport of the first pick; before the first
				// pick this returns null.
				Viewport viewport = null;
				if (this.SelectedPoints.Count > 0)
					viewport = this.SelectedPoints[0].Viewport;

				return viewport;
			}
		}
		/// <summary>
		/// 指定がある間はクロスヘアを表示するをかを示します
		/// </summary>
		protected override bool EnabledRubberCross
		{
			// Unlike SelectPoint, none of these overrides reads modifier keys or panel settings.
			// Each returns a fixed false, zero or Point.Empty.
			get { return false; }
		}
		/// <summary>
		/// 座標指定を固定を決めるパースペクティブを有効にします
		/// </summary>
		protected override bool HoldViewportMode
		{
			get { return false; }
		}
		/// <summary>
		/// 補正入力をするかを取得します。
		/// </summary>
		protected override bool ReviseMode
		{
			get { return false; }
		}
		/// <summary>
		/// 固定入力をするかを取得します。
		/// </summary>
		protected override bool HoldMode
		{
			get { return false; }
		}
		/// <summary>
		/// XY平面に補正を行うかを取得します。
		/// </summary>
		protected override bool XYReviseMode
		{
			get { return false; }
		}
		/// <summary>
		/// 補正基準座標を取得します
		/// </summary>
		protected override Point ReviseBasePoint
		{
			get { return Point.Empty; }
		}
		/// <summary>
		/// 補正基準ベクトルを取得します
		/// </summary>
		protected override Point ReviseBaseVector
		{
			get { return Point.Empty; }
		}
		/// <summary>
		/// 回転角度の補正ピッチを取得します
		/// </summary>
		protected override double ReviseAnglePitch
		{
			get { return 0; }
		}
		/// <summary>
		/// 長さの補正ピッチを取得します
		/// </summary>
		protected override double ReviseLengthPitch
		{
			get { return 0; }
		}
		/// <summary>
		/// 指定された座標を取得します
		/// </summary>
		public Point BasePoint
		{
			get
			{
				// Point.Empty stands for no center picked yet. The point is returned as picked,
				// not converted to paper.
				if (this.SelectedPoints.Count > 0)
					return this.SelectedPoints[0].Point;
				else
					return Point.Empty;
			}
		}
		/// <summary>
		/// 座標指定されたデータ数を取得します
		/// </summary>
		public int SelectCount
		{
			get { return this.SelectedPoints.Count; }
		}
		#endregion

		#region メソッドの定義

		/// <summary>
		/// 一時ラインを作成します
		/// </summary>
		/// <param name="scale"></param>
		/// <returns></returns>
		bool SetTempItem(double scale)
		{
			// Builds a typed scale around the first pick and marks it with InputKey true. It
			// returns false until the center has been picked.
			if (this.SelectedPoints.Count > 0)
			{
				this.tempScaleItem.BasePoint = this.SelectedPoints[0].Point;
				this.tempScaleItem.Scale = scale;
				this.tempScaleItem.InputKey = true;
				return true;
			}
			else
				return false;
		}
		/// <summary>
		///選択された状態から拡大スケールの仮ラインを設定します。
		/// </summary>
		/// <param name="selectedPoint">仮点のスケール情報</param>
		/// <returns>有効な座標を返します</returns>
		bool SetTempItem(SelectedPoint selectedPoint)
		{
			return SetTempItemThreePoint(selectedPoint);
		}
		/// <summary>
		///選択された状態から拡大スケールの仮ラインを設定する３点指定を行います。
		/// </summary>
		/// <param name="selectedPoint">仮点のスケール情報</param>
		/// <returns>有効な座標を返します</returns>
		bool SetTempItemThreePoint(SelectedPoint selectedPoint)
		{
			// Both the center and the reference pick are needed before a ratio can exist.
			if (this.SelectedPoints.Count < 2)
				return false;

			//１，２点の座標を取得し用紙上に変換
			Point pt0 = this.SelectedPoints[0].Point;
			Point pt1 = this.SelectedPoints[1].Point;
			Point pt  = selectedPoint.Point;
			if (this.SelectedPoints[0].Viewport != null)
			{
				// All three points go through the first pick's matrix, so the ratio is measured on
				// paper even for picks made in a model viewport.
				pt0 *= this.SelectedPoints[0].Viewport.ToPaperMatrix;
				pt1 *= this.SelectedPoints[0].Viewport.ToPaperMatrix;
				pt  *= this.SelectedPoints[0].Viewport.ToPaperMatrix;
			}
			//平面変換
			pt0.Z = 0;
			pt1.Z = 0;
			pt.Z =  0;

			//拡大率取得
			double scale = 1.0;
			// If the reference or the pointer sits on the center, the factor stays 1.0 and the
			// item is still accepted. Worked case: center (0,0), reference (10,0) and pointer
			// (25,5) project to (25,0), giving 25 / 10 = 2.5.
			if (!Calc.IsNearZero(pt1.DistanceXY(pt0)) && !Calc.IsNearZero(pt.DistanceXY(pt0)))
			{
				//２点間への投影座標に計算しなおし
				pt = Line.Project(pt0,pt1,pt);
				// A distance ratio is never negative. A projection on the far side of the center
				// is instead caught by the GetProjectInterpolater test, whose false result makes
				// OnMovePoint send OnLeaveScale.
				scale = pt.DistanceXY(pt0) / pt1.DistanceXY(pt0);
				//拡大方向が作業方向へは実行可能とする
				if (Line.GetProjectInterpolater(pt0,pt1,pt) <= 0)
					return false;
			}

			// The base point is stored as picked, not in the paper coordinates used for the ratio.
			// InputKey false marks a factor measured from the pointer.
			this.tempScaleItem.BasePoint = this.SelectedPoints[0].Point;
			this.tempScaleItem.Scale = scale;
			this.tempScaleItem.InputKey = false;
			return true;
		}
		/// <summary>
		/// 拡大の始点をしめすラインを描画を行います。
		/// </summary>
		/// <param name="drawingPanel">DrawingPanel</param>
		/// <param name="graphics">Graphics</param>
		void DrawBaseLine(DrawingPanel drawingPanel, Graphics graphics)
		{
			// Only the panel that currently has the input draws the line.
			if (this.ActiveDrawingPanel == drawingPanel)
			{
				if (this.SelectedPoints.Count < 1)
					return;

				//二点からラインの作成
				Line ln = new Line();
				// With one pick the line runs to the pointer's last position; with two it runs to
				// the reference pick and so shows the unit length.
				ln.S =  SelectedPoints[0].Point;
				ln.E = lastTempPoint.Point;
				if (this.SelectedPoints.Count >= 2)
					ln.E = SelectedPoints[1].Point;

				//用紙上に変換
				if (this.SelectedPoints[0].Viewport != null)
				{
					ln.S = this.SelectedPoints[0].Viewport.PointToPaper(ln.S);
					ln.E = this.SelectedPoints[0].Viewport.PointToPaper(ln.E);
				}
				ln.S.Z = 0;
				ln.E.Z = 0;

				// Lines shorter than 0.001 are not drawn, which covers the pointer resting on the
				// center.
				if (ln.Length() < 0.001)
					return;

				//ラインに垂直ベクトルを求める
				Point vt = ln.Vector.Vertical();

				double scale = drawingPanel.Scale;
				double lineLong = 0;

				//垂直ライン作成
				Line ln2 = new Line();
				// The tick at the line end reaches RubberMarkSize / Scale to each side along the
				// perpendicular vt.
				lineLong = (RubberMarkSize/scale);
				ln2.S = (ln.E + (vt * lineLong));
				lineLong = (RubberMarkSize/scale);
				ln2.E = (ln.E - (vt * lineLong));

				Pen pen = new Pen(Application.SystemColors.Rubber);
				graphics.DrawLine(pen,
					drawingPanel.PointToWindow(ln.S.op_Implicit()),
					drawingPanel.PointToWindow(ln.E.op_Implicit()));
				graphics.DrawLine(pen,
					drawingPanel.PointToWindow(ln2.S.op_Implicit()),
					drawingPanel.PointToWindow(ln2.E.op_Implicit()));

				//ベジェ曲線描画
				lineLong = (RubberMarkSize / scale);
				// The control points are lifted twice the tick length along vt, so the arch bows
				// to one side between the center and the end.
				graphics.DrawBezier(pen,
					drawingPanel.PointToWindow(ln.S.op_Implicit()),
					drawingPanel.PointToWindow((ln.S + (vt * lineLong * 2)).op_Implicit()),
					drawingPanel.PointToWindow((ln.E + (vt * lineLong * 2)).op_Implicit()),
					drawingPanel.PointToWindow(ln.E.op_Implicit()));
			}
		}
		/// <summary>
		/// 拡大のラインを描画を行おす。
		/// </summary>
		/// <param name="drawingPanel">DrawingPanel</param>
		/// <param name="graphics">Graphics</param>
		void DrawLine(DrawingPanel drawingPanel, Graphics graphics)
		{
			// Drawn only while SetTempItemThreePoint has accepted the last pointer position and
			// both picks exist.
			if (this.ActiveDrawingPanel == drawingPanel && this.tempScaleItemEnable)
			{
				if (this.SelectedPoints.Count < 2)
					return;

				//一時的な座標
				Point tempPoint = lastTempPoint.Point;

				//二点からラインの作成
				Line ln = new Line();
				ln.S = this.SelectedPoints[0].Point;
				ln.E = this.SelectedPoints[1].Point;

				//用紙上に変換
				if (this.SelectedPoints[0].Viewport != null)
				{
					tempPoint = this.SelectedPoints[0].Viewport.PointToPaper(tempPoint);
					ln.S = this.SelectedPoints[0].Viewport.PointToPaper(ln.S);
					ln.E = this.SelectedPoints[0].Viewport.PointToPaper(ln.E);
				}
				ln.S.Z = 0;
				ln.E.Z = 0;

				//次の座標が平面上を走らせる計算
				Point nextPoint = ln.ProjectXY(tempPoint);
				// The center line is cut at the pointer's foot on it, and tempLn joins the pointer
				// to that foot, so the two drawn segments show the projection that produced the
				// factor.
				ln.E = nextPoint;

				Line tempLn = new Line();
				tempLn.S = tempPoint;
				tempLn.E = ln.E;

				// Either segment under 0.001 stops drawing, for example when the pointer lies on
				// the line and tempLn has no length.
				if (ln.Length() < 0.001)
					return;

				if (tempLn.Length() < 0.001)
					return;

				double scale = drawingPanel.Scale;
				double lineLong = 0;

				//垂直ライン作成
				Line ln2 = new Line();
				lineLong = (RubberMarkSize / scale);
				// ln2 and ln3 are short segments that meet at ln2.E, forming a corner mark where
				// the drop line meets the center line.
				ln2.S = ln.E - (ln.Vector * lineLong);
				lineLong = (RubberMarkSize / scale);
				ln2.E = ln2.S - (tempLn.Vector * lineLong);

				Line ln3 = new Line();
				lineLong = (RubberMarkSize / scale);
				ln3.S = ln.E - (tempLn.Vector * lineLong);
				ln3.E = ln2.E;

				Pen pen = new Pen(Application.SystemColors.Rubber);
				//線分１
				graphics.DrawLine(pen,
					drawingPanel.PointToWindow(ln.S.op_Implicit()),
					drawingPanel.PointToWindow(ln.E.op_Implicit()));
				//線分２
				graphics.DrawLine(pen,
					drawingPanel.PointToWindow(tempLn.S.op_Implicit()),
					drawingPanel.PointToWindow(tempLn.E.op_Implicit()));
				//短線分間
				graphics.DrawLine(pen,
					drawingPanel.PointToWindow(ln2.S.op_Implicit()),
					drawingPanel.PointToWindow(ln2.E.op_Implicit()));
				graphics.DrawLine(pen,
					drawingPanel.PointToWindow(ln3.S.op_Implicit()),
					drawingPanel.PointToWindow(ln3.E.op_Implicit()));
			}
		}
		/// <summary>
		///　座標入力モードを設定します
		/// </summary>
		/// <param name="drawingMode"></param>
		public void SetDrawingMode(DrawingMode drawingMode)
		{
			this.drawingMode = drawingMode;
			// Changing the mode discards any picks made so far.
			ClearSelectedPoint();
		}
		/// <summary>
		/// 外部からの呼び出し用です。
		/// </summary>
		public void Clear()
		{
			ClearSelectedPoint();
		}
		#endregion

		#region イベントハンドラの定義

		/// <summary>
		/// 座標指定終了時のコールバック関数
		/// </summary>
		protected override void OnSelectChangedPoint()
		{
			// The first two picks reach the command like ordinary points, and the third ends the
			// cycle.
			if (this.SelectedPoints.Count < 3)
				this.Command.OnSelectChangedPoint();
			else
			{
				//拡大登録
				if (this.tempScaleItemEnable)
				{
					SelectedScale selectedScale = new SelectedScale();
					// A new object is sent because tempScaleItem is overwritten on the next move.
					selectedScale.Copy(this.tempScaleItem);
					this.Command.OnSelectScale(selectedScale);
				}
				// Picks are cleared even when the last position was rejected; then no scale is
				// sent and input starts again from the center.
				ClearSelectedPoint();
			}
		}
		/// <summary>
		/// 座標移動中に更新イベント用のコールバック関数
		/// </summary>
		/// <param name="tempItem">仮図形情報</param>
		protected override void OnMovePoint(SelectedPoint tempItem)
		{
			// lastTempPoint keeps the pointer position that DrawBaseLine and DrawLine draw from.
			this.lastTempPoint.Copy(tempItem);
			this.tempScaleItemEnable = SetTempItemThreePoint(tempItem);
			if (this.tempScaleItemEnable)
			{
				//拡大スケールイベント発生
				SelectedScale tempScaleItem = this.tempScaleItem;
				// The shared item itself is passed, not a copy.
				this.Command.OnMoveScale(tempScaleItem);
			}
			else
			{
				this.Command.OnLeaveScale();
			} 
		}
		/// <summary>
		/// 座標移動終了イベント用のコールバック関数
		/// </summary>
		protected override void OnLeavePoint()
		{
			// Leaving stops the projection drawing, empties the stored pointer and notifies the
			// command through OnLeaveScale.
			this.tempScaleItemEnable = false;
			this.lastTempPoint.Reset();
			this.Command.OnLeaveScale();
		}
		/// <summary>
		/// ツールチップ用の文字列を作成します
		/// </summary>
		protected override string GetToolTipText()
		{
			// From three picks on the prompt stays null. Any base text is still appended in
			// brackets, and concatenating onto null leaves just the bracketed part.
			string text = null;
			switch (SelectedPoints.Count)
			{
				case 0:
					text = "拡大の中心位置";
					break;
				case 1:
					text = "基準位置(倍率１倍のときの位置)";
					break;
				case 2:
					text = "拡大位置";
					break;
				default:
					break;
			}
			//上書きで設定されていれば
			string txtAdd = base.GetToolTipText();
			if (!string.IsNullOrEmpty(txtAdd))
				text += string.Format("〔{0}〕", txtAdd);	
			
			return text;
		}
		/// <summary>
		/// モード変更の可、不可を返します
		/// </summary>
		/// <returns></returns>
		internal override bool IsEnableDrawingModeChange()
		{
			// Always false; the mode changes only through SetDrawingMode.
			return false;
		}
		/// <summary>
		/// モード入力の場合に使用される入力モードを返します
		/// </summary>
		/// <returns></returns>
		internal override DrawingMode GetSelectDrawingMode()
		{
			return drawingMode;
		}
		#endregion

		#region DrawingPanel（描画コントロール）イベントの割り込み

		/// <summary>
		/// コマンド開始メッセージが送られてきます。
		/// </summary>
		internal override void Start()
		{
			// After base setup the preview flag is turned off, so DrawLine draws nothing until a
			// move is accepted.
			base.Start();
			//入力モードを取得
			this.drawingMode = GetSelectDrawingMode();
			//仮拡大データを無効にしておく
			this.tempScaleItemEnable = false;

			((Document)this.Command.Document).ShowSelectPointPanel();
		}
		/// <summary>
		/// コマンド終了メッセージが送られます。
		/// </summary>
		internal override void End()
		{
			base.End();
			// End also turns the preview flag off, which leaves DrawLine idle.
			this.tempScaleItemEnable = false;
		}
		/// <summary>
		/// コマンドがアクティベイトしていることを通知します。
		/// </summary>
		internal override void Activated()
		{
			base.Activated ();

			((Document)this.Command.Document).ShowSelectPointPanel();
		}
		/// <summary>
		/// 座標入力モードが変更されたときに送られます
		/// </summary>
		internal override void ModeChanged()
		{
			base.ModeChanged();
		}
		/// <summary>
		/// マウス移動を処理します（マウス座標の保存）
		/// </summary>
		/// <param name="drawingPanel">DrawingPanel</param>
		/// <param name="point">カーソル位置</param>
		internal override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			base.MouseMove(drawingPanel, point);
		}
		/// <summary>
		/// マウスカーソルの設定を行います。
		/// </summary>
		/// <param name="drawingPanel">DrawingPanel</param>
		/// <param name="point">カーソル位置</param>
		internal override void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			base.SetCursor(drawingPanel, point);
		}
		/// <summary>
		/// レイアウト表示内の描画を行います。
		/// </summary>
		/// <param name="drawingPanel">DrawingPanel</param>
		/// <param name="drawingResource">DrawingResource</param>
		internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
		{
			base.DrawLayoutRubber(drawingPanel, drawingResource);
		}
		/// <summary>
		/// 表示内の描画を行います。
		/// </summary>
		/// <param name="drawingPanel">DrawingPanel</param>
		/// <param name="graphics">Graphics</param>
		internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
		{
			// Base rubber drawing comes first, then the reference line, then the projection
			// construction on top.
			base.DrawWindowRubber(drawingPanel, graphics);
			DrawBaseLine(drawingPanel, graphics);
			DrawLine(drawingPanel, graphics);
		}
		#endregion
	}
}
