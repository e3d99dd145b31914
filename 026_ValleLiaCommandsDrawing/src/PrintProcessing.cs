/*
 * Runs the print command for a drawing layout or a viewport bar. OnInitialize picks the layout and
 * viewport, and OnStart builds the preview outlines and a PrintProcessingDialog whose
 * PrintDocument is wired to BeginPrint, PrintPage and EndPrint. ShowDialog then opens that dialog
 * modally. OK saves changed settings and prints. Retry returns to the drawing, where eight
 * trackers and a centre drag reshape the print range through SetRange; Enter or the panel's OK
 * button reopens the dialog. The dialog (dlg), the range snapshot (printSize), moveType and
 * dragPoint are shared between these handlers. EndPrint ends the command once the print job
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Interactive command that holds all per-run state. OnInitialize must succeed before OnStart,
	/// because OnStart reads currentLayout and isViewportBarMode and most handlers use the dlg that
	/// OnStart creates.
	/// </summary>
	public class PrintProcessing : Command
	{
		/// <summary>
		/// Page bookkeeping for one print job. LayoutIDs lists the layouts to print, SpoolCount is
		/// how many times each is printed, and PrintIndex is the zero-based page being produced.
		/// Pages are grouped by layout: with two layouts and SpoolCount 2, indices 0 and 1 print
		/// the first layout and indices 2 and 3 the second.
		/// </summary>
		private class PrintCounter
		{
			public int PrintIndex;
			public int SpoolCount;
			public List<uint> LayoutIDs;

			public PrintCounter()
			{
				LayoutIDs = new List<uint>();
				PrintIndex = 0;
				SpoolCount = 1;
			}

			/// <summary>
			/// Total number of pages in the job. For example, three layouts with SpoolCount 2 give
			/// 6, and an empty layout list gives 0.
			/// </summary>
			public int PrintCount
			{
				get
				{
					int spoolCount = this.SpoolCount;
					return LayoutIDs.Count * spoolCount;
				}
			}
		}

		/// <summary>
		/// Rebuilt by BeginPrint for each job and read by PrintPage; it is null until the first job
		/// starts.
		/// </summary>
		PrintCounter printCounter;
		/// <summary>
		/// Which edge, corner or centre move SetRange applies. It is set by TrackerClickedEvent or
		/// by OnMouseDown for a centre drag.
		/// </summary>
		private PrintProcessingDialog.MoveTypes moveType;
		private PrintProcessingDialog dlg = null;
		/// <summary>
		/// Point picker that becomes the active SelectItem after a tracker is clicked. Its picks
		/// drive OnMovePoint and OnSelectChangedPoint.
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// Print range captured when a tracker is clicked or a centre drag starts. SetRange
		/// computes each new range from this snapshot, not from the previous move, so moves do not
		/// accumulate.
		/// </summary>
		private RectangleF printSize;
		/// <summary>
		/// Rubber group holding the paper outline and the painted band. It is hidden while a
		/// tracker is being dragged and shown again once the point is fixed.
		/// </summary>
		private RubberOfPrimitive rubberPaper = null;
		/// <summary>
		/// Filled outline built in InvalidateEntity from the paper rectangle followed by the
		/// print-range rectangle.
		/// </summary>
		private PaintArea rubberRectPaper = null;
		private Primitives.Rectangle rubberRectPaperOut = null;
		private RubberOfPrimitive rubberSize = null;
		private Primitives.Rectangle rubberRectSize = null;
		private RectangleF printSizeBackup;
		private Layout currentLayout = null;
		private Viewport currentViewport = null;
		/// <summary>
		/// True when the command was started with a "ViewportBar" argument. In that mode the
		/// on-drawing outlines stay hidden and InvalidateEntity does nothing.
		/// </summary>
		private bool isViewportBarMode = false;

		/// <summary>
		/// True from a mouse-down inside the preview paper until mouse-up. While it is true,
		/// OnMouseDrag moves the whole print range.
		/// </summary>
		private bool dragStart = false;
		/// <summary>
		/// Paper-space point where the current centre drag began. OnMouseMove also updates it while
		/// no drag is active.
		/// </summary>
		private ValleLia.Math.PointF dragPoint;
		/// <summary>
		/// Cursor that OnSetCursor applies. It is chosen by the mouse handlers and is null until
		/// the first of them runs.
		/// </summary>
		private System.Windows.Forms.Cursor cursor = null;

		private PrintProcessingPanel panel = null;

		/// <summary>
		/// Cached preview entities keyed by string. They are passed to the preview drawing and
		/// emptied before printing or on PrintPreviewCacheClear.
		/// </summary>
		private Dictionary<string, DrawEntities> drawEntitiesCache = null;

		public PrintProcessing()
		{
		}

		/// <summary>
		/// Shows the print dialog modally and acts on its result: OK prints, Retry returns to
		/// on-drawing range editing, and any other result ends the command.
		/// </summary>
		private void ShowDialog()
		{
			var backup = default(PrintLayoutData);

			// Clears any pending point pick so that the dialog opens with no tracker drag in
			// progress.
			selectPoint.Clear();
			SelectItem = null;

			var result = Application.ModalDialog.Show(dlg);
			if (result == System.Windows.Forms.DialogResult.OK) {
				// Deletes every cached preview entity before printing so that preview-only objects
				// do not persist.
				foreach (DrawEntities item in drawEntitiesCache.Values) {
					item.DeleteAll();
				}
				drawEntitiesCache.Clear();

				uint layoutID;
				// Settings for viewport-bar layouts are stored under ID 0 rather than under the
				// layout's own ID. OnStart loads them with the same rule.
				if (currentLayout.IsViewportBar) {
					layoutID = 0;
				}
				else {
					layoutID = currentLayout.ID;
				}

				var data = new PrintLayoutData();
				data.Load(layoutID, Settings);

				backup = new PrintLayoutData();
				dlg.GetBackup(ref backup);

				// Writes the dialog's settings and marks the document dirty only when they differ
				// from what is already stored, so an unchanged print does not dirty the document.
				if (data != backup) {
					backup.Save(layoutID, Settings);
					SetDirty();
				}
				try {
					// Print raises BeginPrint, then PrintPage once per page, then EndPrint, all
					// handled below. EndPrint disposes the dialog and ends the command.
					dlg.PrintDocument.Print();
				}
				catch (Exception e) {
					// Any exception from the print job is reported to the user as an error message
					// instead of being thrown out of the command.
					string caption = "印刷";
					Application.MessageBox.ShowError("印刷に失敗しました。\n" + e.Message,
						 caption);
				}
			}
			else if (result == System.Windows.Forms.DialogResult.Retry) {
				//リセット
				CreateTrackers();
			}
			else {
				// Cancel, or any result other than OK and Retry, ends the command without
				// printing.
				CommandEnd();
			}
		}

		/// <summary>
		/// Derives a new print range from the printSize snapshot and the pointer position,
		/// according to moveType. It then pushes the range to the dialog and refreshes the
		/// on-drawing outlines.
		/// </summary>
		private void SetRange(Point pointMove)
		{
			RectangleF printSizeNew;

			printSizeNew = printSize;

			switch (moveType) {
				case PrintProcessingDialog.MoveTypes.LT: //左上
					{
						// Left-edge moves put X at the pointer and grow Width by the distance
						// moved, so the right edge stays fixed. For example, X 10 and Width 50
						// (right edge 60) with the pointer at 4 give X 4 and Width 56, still
						// ending at 60.
						printSizeNew.X = (float)pointMove.X;
						printSizeNew.Width += printSize.X - printSizeNew.X;

						printSizeNew.Y = (float)pointMove.Y;
						printSizeNew.Height += printSize.Y - printSizeNew.Y;
					}
					break;
				case PrintProcessingDialog.MoveTypes.T: //上
					{
						printSizeNew.Y = (float)pointMove.Y;
						printSizeNew.Height += printSize.Y - printSizeNew.Y;
					}
					break;
				case PrintProcessingDialog.MoveTypes.RT: //右上
					{
						// Right-edge moves keep X and set Width to the pointer minus X. For
						// example, X 10 with the pointer at 70 gives Width 60.
						printSizeNew.Width = (float)(pointMove.X - printSizeNew.X);

						printSizeNew.Y = (float)pointMove.Y;
						printSizeNew.Height += printSize.Y - printSizeNew.Y;
					}
					break;
				case PrintProcessingDialog.MoveTypes.R: //右
					{
						printSizeNew.Width = (float)(pointMove.X - printSizeNew.X);
					}
					break;
				case PrintProcessingDialog.MoveTypes.C: //中央
					{
						// A centre move shifts the snapshot by the pointer's offset from
						// dragPoint, which was recorded at mouse-down. For example, a drag from
						// (5,5) to (8,2) moves the range by (3,-3).
						var deltaX = pointMove.X - dragPoint.X;
						printSizeNew.X += (float)deltaX;

						var deltaY = pointMove.Y - dragPoint.Y;
						printSizeNew.Y += (float)deltaY;
					}
					break;
				case PrintProcessingDialog.MoveTypes.L: //左
					{
						printSizeNew.X = (float)pointMove.X;
						printSizeNew.Width += printSize.X - printSizeNew.X;
					}
					break;
				case PrintProcessingDialog.MoveTypes.LB: //左下
					{
						printSizeNew.X = (float)pointMove.X;
						printSizeNew.Width += printSize.X - printSizeNew.X;

						printSizeNew.Height = (float)(pointMove.Y - printSizeNew.Y);
					}
					break;
				case PrintProcessingDialog.MoveTypes.B: //下
					printSizeNew.Height = (float)(pointMove.Y - printSizeNew.Y);
					break;
				case PrintProcessingDialog.MoveTypes.RB: //右下
					printSizeNew.Width = (float)(pointMove.X - printSizeNew.X);
					printSizeNew.Height = (float)(pointMove.Y - printSizeNew.Y);
					break;
			}

			// A range dragged past its opposite edge is collapsed to zero size at the pointer
			// instead of going negative. For example, X 10 with Width -4 becomes X 6 with Width 0.
			if (printSizeNew.Width < 0) {
				printSizeNew.X += printSizeNew.Width;
				printSizeNew.Width = 0;
			}
			if (printSizeNew.Height < 0) {
				printSizeNew.Y += printSizeNew.Height;
				printSizeNew.Height = 0;
			}
			// PrintSizeChange is given the move type so the dialog can react to which edge
			// changed. InvalidateEntity then redraws the outlines from the updated PrintSize.
			dlg.PrintSize = printSizeNew;
			dlg.PrintSizeChange(moveType);
			//腫れているエンティティーを登録
			InvalidateEntity(this, null);
		}

		/// <summary>
		/// トラッカーを作成する
		/// </summary>
		private void CreateTrackers()
		{
			// Removes any existing trackers first so that repeated calls do not stack duplicates.
			ClearTracker();

			var trackers = new Trackers();
			//左上
			var tracker = new Tracker();
			// Each of the eight trackers sits on a corner or edge midpoint of dlg.PrintSize. Its
			// CursorName is what TrackerClickedEvent uses to choose the move type, so each name
			// must match a name tested there.
			tracker.LayoutID = currentLayout.ID;
			tracker.CursorName = "LeftTopPoint";
			tracker.Clicked += TrackerClickedEvent;
			tracker.ToolTipText = "印刷範囲を変更します。";
			tracker.ClientColorNo = SystemColorNo.GripGhost;
			tracker.Point = (Point)new PointF(dlg.PrintSize.Left, dlg.PrintSize.Top);
			trackers.Add(tracker);

			//上
			tracker = new Tracker();
			tracker.LayoutID = currentLayout.ID;
			tracker.CursorName = "TopPoint";
			tracker.Clicked += TrackerClickedEvent;
			tracker.ToolTipText = "印刷範囲を変更します。";
			tracker.ClientColorNo = SystemColorNo.GripGhost;
			// Edge midpoints are the averages of opposite sides. For example, Left 0 and Right 100
			// put the top tracker at X 50.
			tracker.Point = (Point)new PointF((float)((dlg.PrintSize.Left + dlg.PrintSize.Right) * 0.5), dlg.PrintSize.Top);
			trackers.Add(tracker);

			//右上
			tracker = new Tracker();
			tracker.LayoutID = currentLayout.ID;
			tracker.CursorName = "RightTopPoint";
			tracker.Clicked += TrackerClickedEvent;
			tracker.ToolTipText = "印刷範囲を変更します。";
			tracker.ClientColorNo = SystemColorNo.GripGhost;
			tracker.Point = (Point)new PointF(dlg.PrintSize.Right, dlg.PrintSize.Top);
			trackers.Add(tracker);

			//右
			tracker = new Tracker();
			tracker.LayoutID = currentLayout.ID;
			tracker.CursorName = "RightPoint";
			tracker.Clicked += TrackerClickedEvent;
			tracker.ToolTipText = "印刷範囲を変更します。";
			tracker.ClientColorNo = SystemColorNo.GripGhost;
			tracker.Point = (Point)new PointF(dlg.PrintSize.Right, (float)((dlg.PrintSize.Bottom + dlg.PrintSize.Top) * 0.5));
			trackers.Add(tracker);

			//左
			tracker = new Tracker();
			tracker.LayoutID = currentLayout.ID;
			tracker.CursorName = "LeftPoint";
			tracker.Clicked += TrackerClickedEvent;
			tracker.ToolTipText = "印刷範囲を変更します。";
			tracker.ClientColorNo = SystemColorNo.GripGhost;
			tracker.Point = (Point)new PointF(dlg.PrintSize.Left, (float)((dlg.PrintSize.Bottom + dlg.PrintSize.Top) * 0.5));
			trackers.Add(tracker);

			//左下
			tracker = new Tracker();
			tracker.LayoutID = currentLayout.ID;
			tracker.CursorName = "LeftBottomPoint";
			tracker.Clicked += TrackerClickedEvent;
			tracker.ToolTipText = "印刷範囲を変更します。";
			tracker.ClientColorNo = SystemColorNo.GripGhost;
			tracker.Point = (Point)new PointF(dlg.PrintSize.Left, dlg.PrintSize.Bottom);
			trackers.Add(tracker);

			//下
			tracker = new Tracker();
			tracker.LayoutID = currentLayout.ID;
			tracker.CursorName = "BottomPoint";
			tracker.Clicked += TrackerClickedEvent;
			tracker.ToolTipText = "印刷範囲を変更します。";
			tracker.ClientColorNo = SystemColorNo.GripGhost;
			tracker.Point = (Point)new PointF((float)((dlg.PrintSize.Left + dlg.PrintSize.Right) * 0.5), dlg.PrintSize.Bottom);
			trackers.Add(tracker);

			//右下
			tracker = new Tracker();
			tracker.LayoutID = currentLayout.ID;
			tracker.CursorName = "RightBottomPoint";
			tracker.Clicked += TrackerClickedEvent;
			tracker.ToolTipText = "印刷範囲を変更します。";
			tracker.ClientColorNo = SystemColorNo.GripGhost;
			tracker.Point = (Point)new PointF(dlg.PrintSize.Right, dlg.PrintSize.Bottom);
			trackers.Add(tracker);

			// The trackers are registered as a single set, after which the operation message and a
			// rubber redraw show the editable range.
			AddTrackers(trackers);
			OperationMessage = "青い印刷範囲の大きさ､位置を変更します。右クリックの[確定 (Enter)]で印刷ダイアログに戻ります";
			SetRedrawRubber();
		}

		/// <summary>
		/// Handles one page of the print job. It honours cancellation, picks the layout for the
		/// current page index, prepares a DrawingResource for the printer Graphics, and places and
		/// scales the drawing with one of two rules. It then draws either vector entities or a
		/// shading bitmap and advances the page counter.
		/// </summary>
		public void PrintPage(object sender,
			PrintPageEventArgs ev)
		{

			//キャンセルが押された場合
			if (Application.ProgressBar.Set(printCounter.PrintIndex)) {
				// ProgressBar.Set returning true is treated as a cancel: no more pages are
				// requested and the job is cancelled before the index advances.
				ev.HasMorePages = false;
				ev.Cancel = true;
				GC.KeepAlive(this);
				return;
			}

			// Integer division maps each page to its layout. With SpoolCount 3, page indices 0 to
			// 2 print LayoutIDs[0] and indices 3 to 5 print LayoutIDs[1].
			int layoutIndex = printCounter.PrintIndex / printCounter.SpoolCount;
			var layoutIDs = printCounter.LayoutIDs;
			var i = Layouts[layoutIDs[layoutIndex]];
			// A layout ID that no longer resolves yields a blank page, but the page index still
			// advances below.
			if (i != null) {
				//印刷色／白黒によって､パターンの濃さを変化させる
				double fillAlpha;
				// Monochrome and colour output use different pattern densities from the database.
				if (!dlg.IsColorForOutputData) {
					fillAlpha = Database.GetPrintMono();
				}
				else {
					fillAlpha = Database.GetPrintColor();
				}
				//レジリアンスを設定する
				var res = new DrawingResource();
				res.Shading = i.IsViewportBar ? Database.IsEnableShadingDocumentOfViewportBar(i.ViewportBarNo) : false;
				res.Mode = DrawingResource.ModeFlags.PrintPreview;
				res.Layout = i;
				res.Colors = Database.GetPrintColors();
				res.Widths = Widths;
				res.Patterns = Patterns;
				res.BackgroundColor = Color.White;
				res.Fill = dlg.IsPaint;
				res.Graphics = ev.Graphics;
				res.Bounds = ev.PageSettings.Bounds;
				// 100/25.4 is the number of hundredths of an inch in one millimetre, the default
				// unit of printer Graphics, so drawing units in millimetres land at true size. For
				// example, 25.4 mm maps to 100 units.
				res.Scale = 100f / 25.4f;
				res.NotUseNonSearchLayerColor = dlg.IsPrintOriginalColorNonSearchLayer;
				res.NotUseExternalColor = dlg.IsPrintOriginalColorExternalLayer || CheckModeSetting.CheckMode;
				res.NotUseOneValvavanGdiPen = false;
				res.FixPenWidth = false;
				res.MaxPenWidth = 0;
				res.DrawMinimumSize = 0;
				res.TextMinimumSize = 0;
				res.FillAlpha = fillAlpha;
				res.PenScale = 0;
				res.DrawFlowDirection = dlg.IsDrawFlowDirection;
				res.IsPrintFitArchiBaseLine = dlg.IsFitArchiBaseLine;
				res.IsPrintFloating = dlg.IsPrintFloating;

				//印刷範囲
				res.PrintBounds = dlg.PrintSize;
				//余白
				var margin = dlg.MarginSize;
				res.PrintMargin = margin;
				//線用ペンの修正
				Application.CreatePrintPenSeting(ref res.PrintPenWidth, ref res.PrintPenColor);

				//モノクロ印刷(すべて黒色)
				if (!dlg.IsColorForOutputData) {
					var color = Color.Black;
					// Monochrome output forces every colour to black. This must be paired with
					// EndFixColor after drawing, which happens only on the non-shading path.
					res.BeginFixColor(color, DrawingResource.FixColorFlags.Other);
				}
				//原点を計算する
				PointF pos = dlg.Offset;
				if (isViewportBarMode) {
					//ビューポートの位置(x y)を考慮し､左下を原点にする
					pos.X -= (float)(dlg.ScalePer * currentViewport.Range.X / 100.0);
					pos.Y -= (float)(dlg.ScalePer * currentViewport.Range.Y / 100.0);
				}
				//印刷位置の考慮と単位をmmに変換
				RectangleF pageRange = new RectangleF();
				// Dividing by 0.254 turns millimetres into hundredths of an inch. The Y divisor is
				// negative so that upward drawing Y maps to downward page Y.
				pos.X = pos.X / 0.254F;
				pos.Y = pos.Y / -0.254F;
				// First rule: printing the layout the command started on with exactly one
				// selection uses the dialog's position offset, scale percentage and margins
				// directly.
				if (i.ID == currentLayout.ID && dlg.GetSelectCount() == 1) { //印刷範囲が用紙と等しい。設定値を取る
					// Moves the origin so the left edge of the scaled print range, shifted by
					// PositionOffset, lands at the page origin.
					pos.X -= (float)(dlg.PositionOffset.X + dlg.ScalePer * dlg.PrintSize.X / 100.0) / 0.2540000081062317F;
					pos.Y += (float)((dlg.ScalePer * dlg.PrintSize.Bottom / 100.0 - dlg.PositionOffset.Y) / 0.2540000081062317F);

					//余白の考慮と単位をmmに変換
					var pageMargin = dlg.MarginSize;
					// Margins are scaled by ScalePer and converted to page units the same way as
					// the origin. For example, a 10 mm margin at 50 % becomes about 19.7 units.
					pageMargin.Width = (float)(pageMargin.Width * dlg.ScalePer / 100 / 0.2540000081062317F);
					pageMargin.Height = (float)(pageMargin.Height * dlg.ScalePer / 100 / 0.2540000081062317F);

					//余白を原点にする
					pos.X -= pageMargin.Width;
					pos.Y -= pageMargin.Height;

					//切り取り領域
					var rect = new Rectangle();
					// The clip rectangle starts at the negated position offset and spans the print
					// range at the combined scale, so nothing outside the chosen range reaches
					// paper.
					rect.X = (int)-(res.Scale * dlg.PositionOffset.X);
					rect.Y = (int)-(res.Scale * dlg.PositionOffset.Y);
					// From here res.Scale includes ScalePer. For example, at 200 % the base of
					// about 3.94 units per millimetre becomes about 7.87.
					res.Scale = (float)(res.Scale * (dlg.ScalePer / 100));
					rect.Width = (int)(res.Scale * dlg.PrintSize.Width);
					rect.Height = (int)(res.Scale * dlg.PrintSize.Height);
					rect.X -= (int)pageMargin.Width;
					rect.Y -= (int)pageMargin.Height;
					res.Graphics.Clip = new Region(rect);
					// Unless pen scaling is requested, PenScale is set to the inverse of the
					// drawing scale so that line widths stay constant. For example, ScalePer 50
					// gives PenScale 2.
					if (!dlg.IsChangePenScale && dlg.ScalePer != 0) {
						res.PenScale = (float)(1 / (dlg.ScalePer / 100));
					}
					pageRange = rect;
				}
				else { //用紙用レイアウト
					var rateWidth = (float)((dlg.PaperBounds.Width) / i.Size.Width);
					var rateHeight = (float)((dlg.PaperBounds.Height) / i.Size.Height);
					// Choosing the smaller ratio keeps the whole layout on the paper. For example,
					// paper 400×300 and layout 800×400 give ratios 0.5 and 0.75, so the rate is
					// 0.5.
					var rate = rateWidth < rateHeight ? rateWidth : rateHeight;

					// 左下が 原点(0, 0)
					// Printng.PageSettings.HardMarginX/Y は
					// 用紙左上から 印刷可能範囲まで の距離
					pos.Y += (float)(i.Size.Height * rate / 0.2540000081062317F);

					res.Scale *= rate;
					try {
						// Subtracts the hard margins so the layout is positioned relative to the
						// paper edge rather than the printable area.
						pos.X -= ev.PageSettings.HardMarginX;
						pos.Y -= ev.PageSettings.HardMarginY;
					}
					catch (Exception) {
						// 用紙片面プリンタ等HardMarginXが取得できないプリンタがあります。
						// その場合、NullReferenceExceptionになるため対処する必要はありません。
					}

					var rect = new Rectangle();
					rect.X = 0;
					rect.Y = 0;
					// Clips to the fitted layout size in page units.
					rect.Width = (int)(i.Size.Width * rate / 0.2540000081062317F);
					rect.Height = (int)(i.Size.Height * rate / 0.2540000081062317F);

					res.Graphics.Clip = new Region(rect);
					if (!dlg.IsChangePenScale && rate != 0) {
						res.PenScale = (float)(1 / rate);
					}

					//余白
					var margin2 = dlg.MarginSize;
					margin2.Width = (float)(margin2.Width * dlg.ScalePer / 100 / 0.2540000081062317F);
					margin2.Height = (float)(margin2.Height * dlg.ScalePer / 100 / 0.2540000081062317F);
					// pageRange is only used to place the watermark image on this path.
					pageRange.X = margin2.Width;
					pageRange.Y = margin2.Height;
					pageRange.Width = (float)(res.Scale * dlg.PrintSize.Width);
					pageRange.Height = (float)(res.Scale * dlg.PrintSize.Height);
				}

				res.Offset = pos;
				// The vector path draws under a saved Graphics state with translate and scale
				// applied. Restoring the state before the watermark keeps the watermark in page
				// units.
				if (!res.Shading) {
					// GDIの印刷モードが変更されるのを防止するために描く直前に Save
					var state = ev.Graphics.Save();
					ev.Graphics.TranslateTransform(res.Offset.X, res.Offset.Y);
					var scale = res.Scale;
					ev.Graphics.ScaleTransform(scale, scale);
					res.UpdateClipBounds();
					this.Print(res);
					ev.Graphics.Restore(state);

					// Releases the pens and brushes the resource created while drawing. This is
					// done after Restore so that the Graphics state is back to page units first.
					res.FreeResource();

					//描画色修正を取る(モノクロ印刷用)
					if (!dlg.IsColorForOutputData) {
						res.EndFixColor();
					}
					//簡易版対応
					//ウォーターマーク
					if (Application.Info.AcademicOption) {
						ev.Graphics.DrawImage(Application.AcademicWaterMarkImage, pageRange);
					}
				}
				else {
					// Shading path: renders the viewport-bar shading to a bitmap sized in printer
					// pixels. The range is converted to inches (ScalePer / 100 / 25.4) and
					// multiplied by the DPI.
					float dpiX = ev.Graphics.DpiX;
					float dpiY = ev.Graphics.DpiY;
					float scaleX = (float)((double)dlg.ScalePer / 100.0 / 25.399999618530273);
					var size = new SizeF((float)((double)currentViewport.Range.Width * (double)scaleX), (float)((double)currentViewport.Range.Height * (double)scaleX));
					Bitmap bitmap = null;
					if ((double)dpiX > 10.0) {
						// If image creation returns null, the DPI is halved and creation retried,
						// stopping once the DPI falls to 10 or below. Starting at 600 DPI,
						// attempts run at 600, 300, 150, 75, 37.5 and 18.75.
						while (bitmap == null) {
							int h = (int)((double)size.Height * (double)dpiY);
							Size size2 = new Size((int)((double)size.Width * (double)dpiX), h);
							bitmap = Shading.ShadingImageCreator.CreateImage(Database.GetShadingDocumentOfViewportBar(i.ViewportBarNo), size2, res.BackgroundColor, false);
							dpiX *= 0.5f;
							dpiY *= 0.5f;
							if ((double)dpiX <= 10.0) {
								break;
							}
						}
					}

					// The bitmap's top-left is placed at the viewport range's position in
					// hundredths of an inch, moved up by the range height because the origin is at
					// the bottom.
					float offsetY = (float)((double)pos.Y - ((double)currentViewport.Range.Y * (double)scaleX) * 100.0);
					double x = (double)currentViewport.Range.X * (double)scaleX * 100.0;
					var offset = new PointF((float)((double)pos.X + x), offsetY);
					offset.Y = (float)((double)offset.Y - (double)currentViewport.Range.Height * (double)scaleX * 100.0);
					if (bitmap != null) {
						float height = size.Height * 100.0f;
						float width = size.Width * 100.0f;
						// The bitmap is stretched to the physical size in hundredths of an inch,
						// whatever DPI it was made at, and disposed right after drawing.
						ev.Graphics.DrawImage(bitmap, offset.X, offset.Y, width, height);
						bitmap.Dispose();
					}
				}
			}
			printCounter.PrintIndex++;

			// HasMorePages is set only while pages remain. For example, with PrintCount 4 it stays
			// true after indices 0 to 2 and is left false after the fourth page.
			if (printCounter.PrintIndex < printCounter.PrintCount)
				ev.HasMorePages = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Prepares a print job. It builds a new counter, decides how many times each layout is
		/// spooled, collects the layouts to print, and starts the progress bar over the page count.
		/// </summary>
		public void BeginPrint(object sender, PrintEventArgs ev)
		{
			printCounter = new PrintCounter();

			//プリンタドライバ数
			int printerCount;
			// With IsPrintDriverCount set each layout is spooled once. Otherwise the dialog's copy
			// count is repeated here, page by page.
			if (dlg.IsPrintDriverCount) {
				printerCount = 1;
			}
			else {
				printerCount = dlg.PrintCount;
			}
			printCounter.SpoolCount = printerCount;

			//印刷対象のレイアウトの取得
			if (isViewportBarMode) {
				// Viewport-bar mode always prints only its own layout.
				printCounter.LayoutIDs.Add(currentLayout.ID);
			}
			else {
			  var layoutOrder = LayoutOrder;
				// Otherwise the layouts follow LayoutOrder, keeping only those that still exist
				// and are selected in the dialog. This order defines the page sequence.
				for (int i = 0; i < layoutOrder.Length; i++) {
					var layoutID = layoutOrder[i];
					var layout = Layouts[layoutID];
					if (layout != null && dlg.IsSelect(layout.ID)) {
						printCounter.LayoutIDs.Add(layout.ID);
					}
				}
			}

			string caption = "印刷中";
			// The progress range 0 to PrintCount matches the PrintIndex values that PrintPage
			// reports.
			Application.ProgressBar.Start(true, caption, 0, printCounter.PrintCount, 1, 1);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs after the job finishes or is cancelled. It closes the progress bar, disposes the
		/// dialog and ends the command, so the command does not outlive its print.
		/// </summary>
		public void EndPrint(object sender, PrintEventArgs ev)
		{
			Application.ProgressBar.End();
			if (dlg != null)
				dlg.Dispose();
			CommandEnd();
		}

		/// <summary>
		/// Syncs the panel and the on-drawing outlines with the dialog's current paper, print range
		/// and preview paper. It is raised by the dialog and called by SetRange; viewport-bar mode
		/// skips it.
		/// </summary>
		public void InvalidateEntity(object sender, EventArgs e)
		{
			if (!isViewportBarMode) {
				//パネルを更新
				var size = dlg.PaperBounds;
				panel.PaperBounds = size;
				// The panel shows the print range scaled by ScalePer. For example, a 100×50 range
				// at 50 % appears as 50×25.
				var rate = dlg.ScalePer / 100F;
				var printRect = dlg.PrintSize;
				printRect.X = (float)(printRect.X * rate);
				printRect.Y = (float)(printRect.Y * rate);
				printRect.Width = (float)(printRect.Width * rate);
				printRect.Height = (float)(printRect.Height * rate);
				panel.PrintSize = printRect;

				//印刷範囲
				var printRange = dlg.PrintSize;
				double top = printRange.Top;
				var cy = (printRange.Bottom + top) * 0.5;
				var left = printRange.Left;
				var cx = (printRange.Right + left) * 0.5;
				// The rubber rectangles are positioned by centre, width and height, so each centre
				// is the midpoint of opposite sides.
				rubberRectSize.Shape.Center = new Point(cx,
					 cy, 0.0);
				var printRangeWidth = printRange.Width;
				rubberRectSize.Shape.Width = printRangeWidth;
				var printRangeHeight = printRange.Height;
				rubberRectSize.Shape.Height = printRangeHeight;

				//プレビュー印刷範囲
				var paperBounds = dlg.PreviewPaperSize;
				double top2 = paperBounds.Top;
				var cy2 = (paperBounds.Bottom + top2) * 0.5;
				var left2 = paperBounds.Left;
				var cx2 = (paperBounds.Right + left2) * 0.5;
				rubberRectPaperOut.Shape.Center = new Point(cx2,
					 cy2, 0.0);
				var paperBoundsWidth = paperBounds.Width;
				rubberRectPaperOut.Shape.Width = paperBoundsWidth;
				var paperBoundsHeight = paperBounds.Height;
				rubberRectPaperOut.Shape.Height = paperBoundsHeight;

				//用紙印刷範囲
				rubberRectPaper.Points.Clear();
				// Traces the paper rectangle as a closed loop (edges 0, 1, 2, 3, 0), then the
				// print range as a closed loop in the reverse order (0, 3, 2, 1, 0).
				rubberRectPaper.Points.Add(rubberRectPaperOut.Shape.get_Edge(0));
				rubberRectPaper.Points.Add(rubberRectPaperOut.Shape.get_Edge(1));
				rubberRectPaper.Points.Add(rubberRectPaperOut.Shape.get_Edge(2));
				rubberRectPaper.Points.Add(rubberRectPaperOut.Shape.get_Edge(3));
				rubberRectPaper.Points.Add(rubberRectPaperOut.Shape.get_Edge(0));
				rubberRectPaper.Points.Add(rubberRectSize.Shape.get_Edge(0));
				rubberRectPaper.Points.Add(rubberRectSize.Shape.get_Edge(3));
				rubberRectPaper.Points.Add(rubberRectSize.Shape.get_Edge(2));
				rubberRectPaper.Points.Add(rubberRectSize.Shape.get_Edge(1));
				rubberRectPaper.Points.Add(rubberRectSize.Shape.get_Edge(0));

				// One flag per point, ten in all, and every flag is false so that all segments are
				// straight.
				rubberRectPaper.IsSplines.Clear();
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				rubberRectPaper.IsSplines.Add(false);
				SetRedrawRubber();
			}
		}

		/// <summary>
		/// Starts a tracker drag. It chooses the move type from the tracker's cursor name and
		/// snapshots the range, then hands input to selectPoint with the outlines and trackers
		/// hidden. Picks then go to OnMovePoint and OnSelectChangedPoint.
		/// </summary>
		public void TrackerClickedEvent(Tracker tracker,
			 TrackerEventArgs e)
		{
			if (tracker.CursorName == "LeftTopPoint") {
				moveType = PrintProcessingDialog.MoveTypes.LT;
				dlg.PaperSizeChanged = true;
			} else if (tracker.CursorName == "TopPoint") {
				moveType = PrintProcessingDialog.MoveTypes.T;
				dlg.PaperSizeChanged = true;
			} else if (tracker.CursorName == "RightTopPoint") {
				moveType = PrintProcessingDialog.MoveTypes.RT;
				dlg.PaperSizeChanged = true;
			} else if (tracker.CursorName == "RightPoint") {
				moveType = PrintProcessingDialog.MoveTypes.R;
				dlg.PaperSizeChanged = true;
			} else if (tracker.CursorName == "CenterPoint") {
				// A centre move does not set PaperSizeChanged, unlike every edge and corner move.
				moveType = PrintProcessingDialog.MoveTypes.C;
			} else if (tracker.CursorName == "LeftPoint") {
				moveType = PrintProcessingDialog.MoveTypes.L;
				dlg.PaperSizeChanged = true;
			} else if (tracker.CursorName == "LeftBottomPoint") {
				moveType = PrintProcessingDialog.MoveTypes.LB;
				dlg.PaperSizeChanged = true;
			} else if (tracker.CursorName == "BottomPoint") {
				moveType = PrintProcessingDialog.MoveTypes.B;
				dlg.PaperSizeChanged = true;
			} else if (tracker.CursorName == "RightBottomPoint") {
				moveType = PrintProcessingDialog.MoveTypes.RB;
				dlg.PaperSizeChanged = true;
			}

			selectPoint.Clear();
			// The snapshot must be taken before any move, because SetRange measures every move
			// against it.
			printSize = dlg.PrintSize;
			SelectItem = selectPoint;
			rubberPaper.Visible = false;
			ClearTracker();
		}

		/// <summary>
		/// Returns where the preview paper's top-left sits inside a panel of the given size. The
		/// paper is scaled to fit inside a 20-unit border and centred. For example, width 440 and
		/// height 340 with 200×300 mm paper give scale 1 and offset (120, 20).
		/// </summary>
		public System.Drawing.Point GetPrintPreviewDrawOffset(int width,
		int height)
		{
			var paperSize = dlg.PaperSize;
			// PaperSize is in hundredths of an inch; multiplying by 0.254 gives millimetres.
			// Landscape swaps width and height.
			var paperWidth = (float)((dlg.IsLandscape ?
				paperSize.Height :
				paperSize.Width) * 0.254F);
			var paperHeight = (float)((dlg.IsLandscape ?
				paperSize.Width :
				paperSize.Height) * 0.254F);
			// A floor of 0.1 keeps the fit divisions away from zero for an empty paper size.
			if (paperWidth < 0.1) {
				paperWidth = 0.1f;
			}
			if (paperHeight < 0.1) {
				paperHeight = 0.1f;
			}
			var w = width - 40;
			var h = height - 40;
			var scale = (float)System.Math.Min(
				  (double)w / (double)paperWidth,
				  (double)h / (double)paperHeight);
			var result = default(System.Drawing.Point);
			result.X = (int)(((double)w - (double)scale * (double)paperWidth) * 0.5 + 20);
			result.Y = (int)(((double)h - (double)scale * (double)paperHeight) * 0.5 + 20);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Draws the on-screen preview of one layout. It paints a shadowed white sheet fitted like
		/// GetPrintPreviewDrawOffset, prepares a DrawingResource in screen-preview mode, and draws
		/// the entities or the shading bitmap clipped to the print range. Finally it restores a
		/// panel-wide clip.
		/// </summary>
		public void PrintPreview(Layout layout,
			 Graphics gr,
			 int x,
			 int y,
			 int width,
			 int height,
			 float scalePreview)
		{
			var rect = new Rectangle(0, 0, width, height);
			// Limits all preview drawing to the panel area.
			gr.Clip = new Region(rect);
			var paperSize = dlg.PaperSize;
			var paperWidth = (float)((dlg.IsLandscape ?
				paperSize.Height :
				paperSize.Width) * 0.254F);
			var paperHeight = (float)((dlg.IsLandscape ?
				paperSize.Width :
				paperSize.Height) * 0.254F);
			if (paperWidth < 0.1) {
				paperWidth = 0.1f;
			}
			if (paperHeight < 0.1) {
				paperHeight = 0.1f;
			}
			var w = width - 40;
			var h = height - 40;
			var scale = (float)System.Math.Min(
				  (double)w / (double)paperWidth,
				  (double)h / (double)paperHeight);
			var offset = default(System.Drawing.Point);
			offset.X = (int)(((double)w - (double)scale * (double)paperWidth) * 0.5 + 20);
			offset.Y = (int)(((double)h - (double)scale * (double)paperHeight) * 0.5 + 20);
			x += offset.X;
			y += offset.Y;
			// scalePreview zooms the fitted paper, and the base fit is repeated above so the
			// offset matches GetPrintPreviewDrawOffset.
			scale *= scalePreview;
			var rateScale = (float)(dlg.ScalePer / 100);
			var brushShadow = new SolidBrush(Color.Gray);
			var brushPaper = new SolidBrush(Color.White);
			gr.Clear(Color.DarkGray);
			var modelPaperHeight = (int)((double)scale * (double)paperHeight);
			var modelPaperWidth = (int)((double)scale * (double)paperWidth);
			// The grey shadow is drawn 5 pixels down and right, and the white sheet is drawn over
			// it.
			gr.FillRectangle(brushShadow, x + 5, y + 5,
				modelPaperWidth, modelPaperHeight);
			gr.FillRectangle(brushPaper, x, y,
				modelPaperWidth, modelPaperHeight);
			if (brushShadow != null)
				brushShadow.Dispose();
			if (brushPaper != null)
				brushPaper.Dispose();

			//レジリアンスを設定する
			var res = new DrawingResource();
			res.Shading = layout.IsViewportBar ? Database.IsEnableShadingDocumentOfViewportBar(layout.ViewportBarNo) : false;
			res.Mode = DrawingResource.ModeFlags.PrintPreview | DrawingResource.ModeFlags.OnlyScreen;
			res.Layout = layout;
			res.Colors = Database.GetPrintColors();
			res.Widths = Widths;
			res.Patterns = Patterns;
			res.BackgroundColor = Color.White;
			res.Fill = dlg.IsPaint;
			res.Graphics = gr;
			res.Bounds = new Rectangle(x, y, width, height);
			// Screen pixels per millimetre at the chosen scale percentage.
			res.Scale = (float)((double)rateScale * (double)scale);
			res.PenScale = 0;
			res.DrawFlowDirection = dlg.IsDrawFlowDirection;
			res.IsPrintFitArchiBaseLine = dlg.IsFitArchiBaseLine;
			res.IsPrintFloating = dlg.IsPrintFloating;

			//印刷範囲
			res.PrintBounds = dlg.PrintSize;
			//線用ペンの修正
			Application.CreatePrintPenSeting(ref res.PrintPenWidth, ref res.PrintPenColor);

			//書き込み線太さ補正
			if (!dlg.IsChangePenScale && rateScale != 0) {
				res.PenScale = (float)(1 / rateScale);
			}
			//ビューポートの拡大率
			if (res.Scale == 0) { //拡大率0(印刷しない)
				GC.KeepAlive(this);
				return;
			}

			//印刷立ち上げ時のレジリアンスを取る
			var reso = currentLayout;
			//異なるレイアウトの時はビューポートの拡大率を調整する
			if (layout.ID != reso.ID) {
				var rateWidth = (float)((reso.Size.Width) / layout.Size.Width);
				var rateHeight = (float)((currentLayout.Size.Height) / layout.Size.Height);
				var rate = System.Math.Max(rateWidth, rateHeight);
				res.Scale = (float)(res.Scale * rate);
			}

			//印刷文字色調整
			//非印刷レイヤ
			res.NotUseNonSearchLayerColor = dlg.IsPrintOriginalColorNonSearchLayer;
			//太書な単線幅に1ドット
			res.NotUseOneValvavanGdiPen = false;
			//外部参照レイヤ
			if (dlg.IsPrintOriginalColorExternalLayer || CheckModeSetting.CheckMode) {
				res.NotUseExternalColor = true;
			}
			else {
				res.NotUseExternalColor = false;
			}
			//線太さ補正
			res.FixPenWidth = false;
			res.MaxPenWidth = 0;
			res.DrawMinimumSize = 0;
			res.TextMinimumSize = 0;
			//パターン濃さ調整
			if (!dlg.IsColorForOutputData) {
				res.FillAlpha = Database.GetPrintMono();
			}
			else {
				res.FillAlpha = Database.GetPrintColor();
			}
			//モノクロ印刷(すべて黒色)
			if (!dlg.IsColorForOutputData) {
				var color = Color.Black;
				res.BeginFixColor(color, DrawingResource.FixColorFlags.Other);
			}

			//ビューポートの位置(x y)を考慮し､左下を原点にする
			PointF pos = new PointF(0,0);
			// In viewport-bar mode the viewport's lower-left becomes the origin. Y is added here
			// because screen Y grows downward.
			if (isViewportBarMode) {
				pos.X -= (float)(dlg.ScalePer * currentViewport.Range.X / 100.0);
				pos.Y += (float)(dlg.ScalePer * currentViewport.Range.Y / 100.0);
			}

			//印刷位置を考慮し､表示倍率の修正
			pos.X -= (float)(dlg.PositionOffset.X +
				dlg.ScalePer * dlg.PrintSize.X / 100.0);
			pos.X = (float)(pos.X * scale + x);

			pos.Y += (float)(dlg.ScalePer * dlg.PrintSize.Bottom /
				100.0 - dlg.PositionOffset.Y);
			pos.Y = (float)(pos.Y * scale + y);

			res.Offset = pos;

			//切り取り範囲修正
			var rectOut = default(Rectangle);
			// Clips to the scaled print range on the sheet so that the preview shows only what
			// will print.
			rectOut.X = x - (int)((double)dlg.PositionOffset.X * scale);
			rectOut.Y = y - (int)((double)dlg.PositionOffset.Y * scale);
			rectOut.Width = (int)(dlg.ScalePer / 100.0 * ((double)dlg.PrintSize.Width * scale));
			rectOut.Height = (int)(dlg.ScalePer / 100.0 * ((double)dlg.PrintSize.Height * scale));

			res.Graphics.Clip = new Region(rectOut);
			var rect2 = (RectangleF)rectOut;

			//ビューポートバー
			if (res.Shading) {
				float dpiX = gr.DpiX;
				float dpiY = gr.DpiY;
				// Same bitmap sizing and DPI-halving retry as PrintPage, using the screen's DPI.
				float scaleX = (float)((double)dlg.ScalePer / 100.0 / 25.399999618530273);
        var size = new SizeF((float)((double)currentViewport.Range.Width * (double)scaleX),
                             (float)((double)currentViewport.Range.Height * (double)scaleX));
				Bitmap bitmap = null;
				if ((double)dpiX > 10.0) {
					while (bitmap == null) {
						int bitmapHeight = (int)((double)size.Height * (double)dpiY);
						Size size2 = new Size((int)((double)size.Width * (double)dpiX), bitmapHeight);
						bitmap = Shading.ShadingImageCreator.CreateImage(Database.GetShadingDocumentOfViewportBar(layout.ViewportBarNo), size2, res.BackgroundColor, false);
						dpiX *= 0.5f;
						dpiY *= 0.5f;
						if ((double)dpiX <= 10.0) {
							break;
						}
					}
				}
				double y2 = pos.Y;
				float offsetY = (float)(y2 - dlg.ScalePer * currentViewport.Range.Y / 100.0 * scale);
				double x2 = dlg.ScalePer * currentViewport.Range.X / 100.0 * scale;
				var imageOffset = new PointF((float)((double)pos.X + x2), offsetY);
				double y3 = imageOffset.Y;
				imageOffset.Y = (float)(y3 - dlg.ScalePer * currentViewport.Range.Height / 100.0 * scale);
				if (bitmap != null) {
					// The bitmap is drawn at the viewport size times res.Scale, so its pixel count
					// does not affect its on-screen size.
					float drawHeight = (float)((double)currentViewport.Range.Height * (double)res.Scale);
					var size2 = new SizeF((float)((double)currentViewport.Range.Width * (double)res.Scale), drawHeight);
					gr.DrawImage(bitmap, imageOffset.X, imageOffset.Y, size2.Width, size2.Height);
					bitmap.Dispose();
				}
			}
			else {
				var state = gr.Save();
				gr.TranslateTransform(res.Offset.X, res.Offset.Y);
				var scale5 = res.Scale;
				gr.ScaleTransform(scale5, scale5);
				res.UpdateClipBounds();
				// Draws through the shared entity cache, which is why it is emptied before
				// printing.
				this.PrintPreview(res, drawEntitiesCache);
				gr.Restore(state);
				res.FreeResource();

				//描画色修正を取る(モノクロ印刷用)
				if (!dlg.IsColorForOutputData) {
					res.EndFixColor();
				}
				//簡易版対応
				//ウォーターマーク
				if (Application.Info.AcademicOption) {
					gr.DrawImage(Application.AcademicWaterMarkImage, rect2);
				}
			}
			//用紙枠の領域、上書き印刷をできなくなるため、次の位置で後から設定する
			var rect3 = new Rectangle(0, 0, width, height);
			gr.Clip = new Region(rect3);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Deletes and forgets every cached preview entity.
		/// </summary>
		public void PrintPreviewCacheClear()
		{
			foreach (DrawEntities item in drawEntitiesCache.Values) {
				item.DeleteAll();
			}
			drawEntitiesCache.Clear();
			GC.KeepAlive(this);
		}

		#region PrintProcessingPanel
		/// <summary>
		/// リセットボタンを押したとき
		/// </summary>
		public void OnButtonReset(object sender, EventArgs e)
		{
			// Resets the dialog's values and then rebuilds the trackers so that they match the
			// reset range.
			dlg.ButtonReset_Click(this, null);
			CreateTrackers();
		}

		/// <summary>
		/// OKボタンを押したとき
		/// </summary>
		public void OnButtonOK(object sender, EventArgs e)
		{
			OnEnter();
		}
		#endregion PrintProcessingPanel

		/// <summary>
		/// コマンド初期化
		/// </summary>
		override public bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Prepares the command from its arguments. It returns false, so the command does not
			// run, when a viewport bar has no number argument or no layout is found.
			selectEntity.Clear();

			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Auto;

			//機能パネルの設定
			panel = new PrintProcessingPanel();
			//リセットボタンを押したとき
			panel.ButtonReset += OnButtonReset;

			//OKボタンを押したとき
			panel.ButtonOK += OnButtonOK;

			this.AddPanel(panel, 10);

			//ビューポートバー
			if (cmd.Length >= 4 && cmd[3] == "ViewportBar") {
				//縮尺№
				if (args.Length < 2) {
				  GC.KeepAlive(this);
					return false;
				}

				var viewportBarNo = StringConvert.ToInt32(args[1]);
				var layoutIDBar = Layout.ToViewportBarID(viewportBarNo);
				var viewportID = Viewport.ToViewportBarID(viewportBarNo);
				currentLayout = Layouts[layoutIDBar];
				currentViewport = Viewports[viewportID];

				isViewportBarMode = true;
			}
			else {
				currentLayout = CurrentLayout;
				currentViewport = CurrentViewport;

				isViewportBarMode = false;
			}

			if (currentLayout == null) {
				return false;
			}
			// Viewport buttons stay disabled while the command runs.
			DisabledViewportButton = true;

			// Created here because ShowDialog, PrintPreview and PrintPreviewCacheClear all assume
			// it exists.
			drawEntitiesCache = new Dictionary<string, DrawEntities>();

			return true;
		}

		/// <summary>
		/// コマンド開始
		/// </summary>
		override public void OnStart()
		{
			// Builds the outline rubbers, checks that a printer is installed, and configures the
			// dialog with its print document, plans and stored settings before showing it.
			rubberRectPaperOut = new Primitives.Rectangle();
			rubberRectPaperOut.PenColor = (byte)253;
			rubberRectPaperOut.PenWidth = (byte)1;
			rubberRectPaperOut.PenPattern = (byte)PenPattern.Clear;
			rubberRectPaperOut.Shape.Vector = Point.XVector;
			rubberRectPaperOut.Shape.Normal = Point.ZVector;

			rubberRectPaper = new PaintArea();
			rubberRectPaper.PenColor = (byte)253;
			rubberRectPaper.PenWidth = (byte)1;
			rubberRectPaper.PenPattern = (byte)PenPattern.Solid;
			rubberRectPaper.HatchStyle = (StampMode)StampMode.NonStamp;
			rubberRectPaper.NoneHidePart = true;
			rubberRectPaper.Paint = PaintFlags.BackgroundColor;

			rubberRectSize = new Primitives.Rectangle();
			rubberRectSize.PenColor = (byte)141;
			rubberRectSize.PenWidth = (byte)1;
			rubberRectSize.PenPattern = (byte)PenPattern.Clear;
			rubberRectSize.Paint = PaintFlags.BackgroundColor;
			rubberRectSize.Shape.Vector = Point.XVector;
			rubberRectSize.Shape.Normal = Point.ZVector;

			rubberPaper = new RubberOfPrimitive();
			rubberPaper.LayoutID = currentLayout.ID;
			// Both rubber groups start hidden in viewport-bar mode, where InvalidateEntity never
			// updates them.
			rubberPaper.Visible = !isViewportBarMode;
			rubberPaper.Add(rubberRectPaper);
			rubberPaper.Add(rubberRectPaperOut);
			AddRubberItem(rubberPaper);

			rubberSize = new RubberOfPrimitive();
			rubberSize.LayoutID = currentLayout.ID;
			rubberSize.Visible = !isViewportBarMode;
			rubberSize.Add(rubberRectSize);
			AddRubberItem(rubberSize);

			System.Drawing.Printing.PrinterSettings.StringCollection cache = null;
			try {
        //インストールされているプリンタの情報を得る
        cache = PrinterSettings.InstalledPrinters;
			}
			catch (Exception e) {
				string caption = "印刷";
				Application.MessageBox.ShowError("インストールされているプリンターが取得できません。\n（" + e.Message + "）",
					 caption);
				CommandEnd();
				return;
			}
			if (cache != null && cache.Count > 0) {
				dlg = new PrintProcessingDialog();
				dlg.CmdPrintProcessing = this;
				var currentRange = isViewportBarMode ? currentViewport.Range.Size : currentLayout.Size;
				// The initial print range is the whole layout, or the whole viewport range in bar
				// mode, starting at the origin.
				dlg.PrintSize = new RectangleF(0, 0, currentRange.Width, currentRange.Height);
				var viewport = currentViewport;
				// Without a viewport the scale factor defaults to 1.
				dlg.ViewportScale = viewport != null ? 1.0 / viewport.Scale : 1.0;
				dlg.PrintDocument = new PrintDocument();
				dlg.PrintDocument.DocumentName = "Rebro - " + DocumentName;
				// StandardPrintController prints without the framework's own status dialog;
				// progress is shown through Application.ProgressBar instead.
				dlg.PrintDocument.PrintController = new StandardPrintController();
				dlg.InvalidateEntity += InvalidateEntity;
				dlg.PlanSizes = new List<RectangleF>();
				dlg.PlanRangeEdgeDict = new Dictionary<int, Point2DArrayArray>();
				dlg.PlanHollowDict = new Dictionary<int, Point2DArrayArray>();
				dlg.PrintDocument.PrintPage +=
					 new PrintPageEventHandler(this.PrintPage);
				dlg.PrintDocument.BeginPrint +=
					 new PrintEventHandler(this.BeginPrint);
				dlg.PrintDocument.EndPrint +=
					 new PrintEventHandler(this.EndPrint);

				if (isViewportBarMode) {
					dlg.SetViewportBarMode();
					dlg.AddPlan(currentLayout, true);

					RectangleF rect = new RectangleF(0, 0, currentViewport.Range.Size.Width, currentViewport.Range.Size.Height);
					// In bar mode PlanSizes holds the same rectangle twice: index 0 for the layout
					// and index 1 for the viewport.
					dlg.PlanSizes.Add(rect); // 0 layout
					dlg.PlanSizes.Add(rect); // 1 viewport
				}
				else {
				  var layoutOrder = LayoutOrder;
					// Only existing, non-bar layouts are offered. Hidden tabs are skipped unless
					// they belong to the current layout, which is marked as the active plan.
					for (int j = 0; j < layoutOrder.Length; j++) {
						var layoutID2 = layoutOrder[j];
						var layout3 = Layouts[layoutID2];
						if (layout3 == null) {
							continue;
						}
						if (layout3.IsViewportBar) {
							continue;
						}
						if (layout3.TabHide && layout3.ID != currentLayout.ID) {
							continue;
						}
						dlg.AddPlan(layout3, layout3.ID == currentLayout.ID);
					}
					RectangleF currentRange1 = new RectangleF(0, 0, currentLayout.Size.Width, currentLayout.Size.Height);
					dlg.PlanSizes.Add(currentRange1);
					// PlanSizes index 0 is the layout. Each viewport follows from index 1, and the
					// edge dictionaries use the same index but only for viewports with non-empty
					// arrays.
					int i = 1;
					foreach (Viewport viewport3 in currentLayout.ViewportList.List) {
						RectangleF current = viewport3.Range;
						dlg.PlanSizes.Add(current);
						if (viewport3.RangeEdgeWithHollowEdgeArray.Count > 0) {
							dlg.PlanRangeEdgeDict[i] = viewport3.RangeEdgeWithHollowEdgeArray;
						}
						if (viewport3.HollowEdgeArray.Count > 0) {
							dlg.PlanHollowDict[i] = viewport3.HollowEdgeArray;
						}
						i++;
					}
				}

				var layoutID3 = currentLayout.IsViewportBar ? 0 : currentLayout.ID;
				var data = new PrintLayoutData();
				// A failed load passes null, so the dialog starts without stored settings.
				if (!data.Load(layoutID3, Settings)) {
					data = null;
				}
				dlg.SetBackup(data);
				ShowDialog();
			}
			else {
				Application.MessageBox.ShowError("プリンターがインストールされていません。", "印刷");
				CommandEnd();
			}
		}

		/// <summary>
		/// コマンド終了
		/// </summary>
		override public void OnEnd()
		{
			// Closes the dialog if OnStart created one; it can stay null when no printer was
			// found.
			if (dlg != null) {
				dlg.Close();
			}
		  GC.KeepAlive(this);
		}

		/// <summary>
		/// 【ENTER】
		/// </summary>
		override public void OnEnter()
		{
			// Enter leaves range editing by removing the trackers and reopening the dialog.
			ClearTracker();
			ShowDialog();
		}

		/// <summary>
		/// 選択点変更時
		/// </summary>
		override public void OnSelectChangedPoint()
		{
			// Nothing happens until a point has actually been picked.
			if (selectPoint.Count < 1) {
			  GC.KeepAlive(this);
				return;
			}
			// Ends the tracker drag: the final range is applied, the outline is shown again and
			// the trackers are rebuilt at the new corners.
			SelectItem = null;

			var point = selectPoint[0].Point;
			SetRange(point);
			rubberPaper.Visible = true;

			CreateTrackers();
		}

		/// <summary>
		/// 選択点移動
		/// </summary>
		override public void OnMovePoint(SelectedPoint tempItem)
		{
			// Live update while a tracker point is being moved.
			SetRange(tempItem.Point);
		}

		/// <summary>
		/// コンテキスト表示直後
		/// </summary>
		override public void OnShownContextForm(ContextForm contextForm)
		{
		}

		/// <summary>
		/// マウスカーソルの形状を設定する
		/// </summary>
		override public void OnSetCursor(DrawingPanel drawingPanel,
			 System.Drawing.Point point)
		{
			// Applies whichever cursor the mouse handlers last chose.
			drawingPanel.Cursor = cursor;
		  GC.KeepAlive(this);
		}

		/// <summary>
		/// 左クリック
		/// </summary>
		override public void OnMouseDown(DrawingPanel drawingPanel,
			 System.Drawing.Point point)
		{
			// A press inside the preview paper, with no tracker pick active, begins a centre drag
			// that moves the whole print range.
			var paperPoint = (ValleLia.Math.PointF)drawingPanel.PointToPaper(point);
			dragPoint = paperPoint;

			//プレビュー印刷範囲
			var paperBounds = dlg.PreviewPaperSize;

			if (SelectItem == null &&
				 paperBounds.Contains(dragPoint)) {
				string cursorName = "Move";
				cursor = Application.Cursors[cursorName];
				dragStart = true;

				// Snapshot and move type are set before the drag so that SetRange offsets from
				// this press point.
				printSize = dlg.PrintSize;
				moveType = PrintProcessingDialog.MoveTypes.C;
				ClearTracker();
			}
		}

		/// <summary>
		/// ドラッグ
		/// </summary>
		override public void OnMouseDrag(DrawingPanel drawingPanel,
			 System.Drawing.Point point)
		{
			// Mouse drags only move the range after OnMouseDown has started a centre drag.
			if (dragStart) {
				Point movePoint = (Point)drawingPanel.PointToPaper(point);
				SetRange(movePoint);
			}
		  GC.KeepAlive(this);
		}

		/// <summary>
		/// マウスを左クリックしながらの移動
		/// </summary>
		override public void OnMouseMove(DrawingPanel drawingPanel,
			 System.Drawing.Point point)
		{
			// While not dragging, the pointer is tracked so the cursor shows Move inside the
			// preview paper and Default elsewhere. PaperSizeChanged is set on every such move.
			if (!dragStart) {
				dlg.PaperSizeChanged = true;
				var paperPoint = (ValleLia.Math.PointF)drawingPanel.PointToPaper(point);
				dragPoint = paperPoint;

				//プレビュー印刷範囲
				var paperBounds = dlg.PreviewPaperSize;

				if (SelectItem == null &&
			paperBounds.Contains(dragPoint)) {
					string cursorName = "Move";
					cursor = Application.Cursors[cursorName];
				}
				else {
					string cursorName2 = "Default";
					cursor = Application.Cursors[cursorName2];
				}
			}
			GC.KeepAlive(this);
		}

    /// <summary>
    /// 左ボタンを離す
    /// </summary>
    override public void OnMouseUp(DrawingPanel drawingPanel,
      System.Drawing.Point point)
    {
      string cursorName = "Default";
      cursor = Application.Cursors[cursorName];

      // Trackers are rebuilt only after a real drag, at the range's new corners. The drag flag is
      // cleared in every case.
      if (dragStart) {
        CreateTrackers();
      }
      dragStart = false;
    }
  }
}
