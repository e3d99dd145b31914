/*
 * Exports the current viewport of a layout, or of each layout in a list, to a PDF file, one page
 * per layout. OnInitialize reads the file name and layout number from the command arguments and
 * keeps them in two fields. OnStart then shows the options dialog and, on OK, copies its choices
 * into an ExportParameters object and hands it to the protected Export method. Export sets up a
 * PDFExporter and an ExportResource, renders each page through the inherited Export overload,
 * saves the file and reports the outcome through its ref status. The global drawing divide level
 * is swapped in for the export and restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLiaControls = ValleLia.Forms.Controls;
using ValleLia.Web;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	///  指定したファイル名へPDF形式で出力します
	/// </summary>
	public class ExportPDFFromAroundView : Command
	{
		/// <summary>
		/// Outcome reported by Export: Processing while work runs, Error when saving fails, Cancel
		/// when page rendering asks to stop, and Completed when the run ends still in Processing.
		/// </summary>
		protected enum ExportStatus
		{
			Processing,
			Error,
			Cancel,
			Completed,
		}
		/// <summary>
		/// 図形の描画方法
		/// </summary>
		public enum DrawColorType
		{
			/// <summary>
			/// 黒のみの出力
			/// </summary>
			Black,
			/// <summary>
			/// カラー出力
			/// </summary>
			Color,
			/// <summary>
			/// グレースケール出力
			/// </summary>
			GrayScale,
		}
		/// <summary>
		/// PDF タイプ
		/// </summary>
		public enum PDFType
		{
			/// <summary>
			/// PDFではない
			/// </summary>
			NonPDF,
			/// <summary>
			/// 2D PDF
			/// </summary>
			PDF2D,
			/// <summary>
			/// 3D PDF
			/// </summary>
			PDF3D,
			/// <summary>
			/// PDFではない (NonPDF の別名。文書のキャプチャ コマンドが使う)
			/// </summary>
			None = NonPDF
		}
		/// <summary>
		/// PDFの保存時のパラメータ
		/// </summary>
		public class ExportParameters
		{
			/// <summary>
			/// ファイル名
			/// </summary>
			public string fileName = null;
			/// <summary>
			/// 図形の描画方法
			/// </summary>
			public DrawColorType drawColorType = DrawColorType.Color;
			/// <summary>
			/// 塗りつぶしを行うか
			/// </summary>
			public bool paint = true;
			/// <summary>
			/// 流れ方向を描画するか
			/// </summary>
			public bool isDrawFlowDirection = false;
			/// <summary>
			/// 線幅を出力時の縮尺に合わせて調整するか
			/// </summary>
			public bool scalePen = true;
			/// <summary>
			/// 標準モードで設定したレイヤ色および線種を出力から除外する
			/// </summary>
			public bool notUseNonSearchLayerColor = false;
			/// <summary>
			/// 外部レイヤの色を使用しない
			/// </summary>
			public bool notUseExternalColor = true;
			/// <summary>
			/// 用紙サイズ
			/// </summary>
			public SizeF paperSize = SizeF.Empty;
			/// <summary>
			/// 分割レベル
			/// </summary>
			public int divideLevel = 3;
			/// <summary>
			/// 図形レベル
			/// </summary>
			public int shapeLevel = 2;
			/// <summary>
			/// 画像レベル
			/// </summary>
			public int imageLevel = 2;
			/// <summary>
			/// 微小図形を出力するか
			/// </summary>
			public bool outputMicroShape = false;
			/// <summary>
			/// 支配線出力モード
			/// </summary>
			public bool isExportFitArchiBaseLine = false;
			/// <summary>
			///  垂れ下がり線分の出力
			/// </summary>
			public bool isExportFloating = false;
			/// <summary>
			/// 出力範囲のサイズ (座標)
			/// </summary>
			public RectangleF exportBounds = RectangleF.Empty;
			/// <summary>
			/// フォント情報内包の有無
			/// </summary>
			public bool embedFont = false;
			/// <summary>
			/// PDF出力設定のパスワード
			/// </summary>
			public string password = null;
			/// <summary>
			/// ユーザーパスワードによって PDF 文書を開いた読み手に許可する権限の種類を指定
			/// </summary>
			public bool permission = true;
#pragma warning disable 0437
			/// <summary>
			/// 出力が完了した後、ファイルを開くかどうか
			/// </summary>
			public bool openFile = false;
			/// <summary>
			/// 出力するレイアウト
			/// </summary>
			public Layout layout;
			/// <summary>
			/// 出力するレイアウト（複数、順に 1 ページずつ。null なら layout のみ）
			/// </summary>
			public List<Layout> layouts;
			/// <summary>
			/// ファイル名の一覧
			/// </summary>
			public List<string> fileNames;
			/// <summary>
			/// JSON を出力するかどうかのフラグ
			/// </summary>
			public bool createJSON = false;
			public bool multiLayout = false;
			/// <summary>
			/// 印刷するサイズ (width, height mm単位の決められたサイズ）
			/// </summary>
			public RectangleF printSize = RectangleF.Empty;
			/// <summary>
			/// 拡大/縮小/フィット
			/// </summary>
			public bool isScaleFit = false;
		}
#pragma warning restore 0437
		/// <summary>
		/// 指定したファイル名へ出力を行ないます
		/// </summary>
		/// <param name="exportParameters">出力パラメータ</param>
		/// <param name="status">処理の状態</param>
		/// <param name="errorMessage">エラーメッセージ</param>
		protected void Export(ExportParameters exportParameters, ref ExportStatus status, ref string errorMessage)
		{
			// Callers may pass any starting value; it is reset here so every later check compares
			// against Processing.
			status = ExportStatus.Processing;

			ExportResource exportResource;
			PDFExporter pDFExporter;
			string message;
			const string titleBar = "PDF形式で保存";
			string progressCountKey = "ExportPDF.ProgressCount";
			int progressCount;
			string progressCountMaxKey = "ExportPDF.ProgressCountMax";
			int progressCountMax;

			// Counters from TemporaryParameters let a batch of exports show their position; with a
			// maximum of 5 and a count of 2 the bar shows the title followed by 2/5, while a
			// maximum below 1 shows the title alone.
			progressCount = TemporaryParameters.GetInt32(progressCountKey, 0);
			progressCountMax = TemporaryParameters.GetInt32(progressCountMaxKey, 0);
			if (progressCountMax >= 1)
			{
				message = $"{titleBar} {progressCount}/{progressCountMax}";
			}
			else
			{
				message = titleBar;
			}
			Application.ProgressBar.Start(true, message);

			// The global divide level is overridden for the export and restored near the end
			// whatever the status, so later drawing keeps the user's setting.
			int divideLevel = Application.DrawingSettings.DivideLevel;
			Application.DrawingSettings.DivideLevel = exportParameters.divideLevel;

			pDFExporter = new PDFExporter();
			pDFExporter.Creator = Application.Info.Description;
			pDFExporter.Digits = exportParameters.shapeLevel;
			pDFExporter.EmbedFont = exportParameters.embedFont;
			// When BeginExpot returns false no page is rendered and the status stays Processing.
			if (pDFExporter.BeginExpot())
			{
				exportResource = new ExportResource();
				exportResource.CreateDrawEntityMode = CreateDrawEntityMode.ExportPDF;
				exportResource.Exporter = pDFExporter;
				exportResource.GrayScale = exportParameters.drawColorType == DrawColorType.GrayScale;
				exportResource.Colors = Application.Colors;
				exportResource.Widths = Widths;
				exportResource.Patterns = Patterns;
				Color backgroudColorForPDF = Color.White;
				exportResource.BackgroundColor = backgroudColorForPDF;
				exportResource.Fill = exportParameters.paint;
				exportResource.NotUseNonSearchLayerColor = exportParameters.notUseNonSearchLayerColor;
				exportResource.NotUseExternalColor = exportParameters.notUseExternalColor;
				// A size of 0 keeps every small figure in the output; 0.1 is passed when micro
				// shapes are not wanted.
				float microfigureSize;
				if (exportParameters.outputMicroShape)
				{
					microfigureSize = 0.0f;
				}
				else
				{
					microfigureSize = 0.1f;
				}
				exportResource.MicrofigureSize = microfigureSize;

				// Image level picks a base DPI and a ceiling: level 3 gives 300 with a maximum of
				// 0, level 2 gives 150 capped at 300, and any other level gives 96 capped at 150.
				switch (exportParameters.imageLevel)
				{
					case 3:
						exportResource.ImageDPI = 300;
						break;
					case 2:
						exportResource.ImageDPI = 150;
						break;
					default:
						exportResource.ImageDPI = 96;
						break;
				}
				switch (exportParameters.imageLevel)
				{
					case 3:
						exportResource.MaximumImageDPI = 0;
						break;
					case 2:
						exportResource.MaximumImageDPI = 300;
						break;
					default:
						exportResource.MaximumImageDPI = 150;
						break;
				}
				exportResource.FirstMarginClip = true;
				exportResource.DrawFlowDirection = exportParameters.isDrawFlowDirection;
				exportResource.IsExportFitArchiBaseLine = exportParameters.isExportFitArchiBaseLine;
				exportResource.IsExportFloating = exportParameters.isExportFloating;
				exportResource.ExportBounds = exportParameters.exportBounds;

				// Black output forces lines and strings to black through BeginFixColor; gray scale
				// is handled by the GrayScale flag set above, and Color leaves colours as they
				// are.
				if (exportParameters.drawColorType == DrawColorType.Black)
				{
					Color fixColor;
					fixColor = Color.Black;
					exportResource.BeginFixColor(fixColor, ExportResource.FixColorFlags.Line | ExportResource.FixColorFlags.String);
				}

				double y, x;
				ValleLia.Drawing.Viewport viewportTemp;
				ValleLia.Drawing.Viewport viewportForExport;
				RectangleF paperSizeForExport;
				SizeF sizeForExport;
				RectangleF boundsForExport;

				// One page a layout, in order (ExportPDF hands several; the around view its one layout).
				foreach (Layout layoutForExport in exportParameters.layouts ?? new List<Layout> { exportParameters.layout })
				{
					// Each layout is rendered from its current viewport, whose Range gives the
					// model bounds of the page; OnInitialize checks that this viewport exists for
					// the around view layout.
					viewportTemp = layoutForExport.ViewportList.Find(layoutForExport.CurrentViewportID);
					viewportForExport = viewportTemp;

					boundsForExport = viewportForExport.Range;

					exportResource.Layout = layoutForExport;
					// With a layout list, the export bounds are reset per page to that viewport's
					// range at the origin, replacing the single bounds taken from the parameters.
					if (exportParameters.layouts != null)
					{
						exportResource.ExportBounds = new RectangleF(0, 0, boundsForExport.Width, boundsForExport.Height);
					}

					// An empty paper size makes the page as large as the viewport range; otherwise
					// the chosen paper size is used.
					if (exportParameters.paperSize.IsEmpty)
					{
						sizeForExport = boundsForExport.Size;
					}
					else
					{
						sizeForExport = exportParameters.paperSize;
					}

					paperSizeForExport = new RectangleF(0.0f, 0.0f, sizeForExport.Width, sizeForExport.Height);

					// Fitting to paper multiplies the base scale by the smaller of the two
					// paper-to-bounds ratios so the whole range fits; for 210 x 297 paper and a
					// 420 x 297 range, x is 0.5 and y is 1.0, so the scale is halved.
					if (exportParameters.paperSize.IsEmpty)
					{
						pDFExporter.Scale = PageScale(viewportForExport);
					}
					else
					{
						y = (float)((double)exportParameters.paperSize.Height / boundsForExport.Height);
						x = (float)((double)exportParameters.paperSize.Width / boundsForExport.Width);
						double scaleDivisor = System.Math.Min(x, y);
						pDFExporter.Scale = PageScale(viewportForExport) * (float)scaleDivisor;
					}
					double scale;
					// With scalePen the pen widths follow the fitted scale; without it they keep
					// the unfitted page scale, so line widths do not shrink or grow with the
					// paper.
					if (exportParameters.scalePen)
					{
						scale = pDFExporter.Scale;
					}
					else
					{
						scale = PageScale(viewportForExport);
					}
					pDFExporter.PenScale = scale;
					if (pDFExporter.BeginExpotPage(sizeForExport, paperSizeForExport, boundsForExport))
					{
						// A true result from the rendering call is taken as a stop request; the
						// page is still closed before the loop breaks.
						if (Export(exportResource, true, 0, 100))
						{
							status = ExportStatus.Cancel;
						}
						pDFExporter.EndExpotPage();
					}
					// Any status other than Processing ends the loop, so no further layouts are
					// exported after a cancel.
					if (status != ExportStatus.Processing)
					{
						break;
					}
				}
			}

			// Only an uninterrupted run saves; a failed save records the exporter's last error
			// message and switches the status to Error, so the file is not opened.
			if (status == ExportStatus.Processing)
			{
				if (pDFExporter.Save(exportParameters.fileName, exportParameters.password, exportParameters.permission))
				{
					if (exportParameters.openFile)
					{
						ValleLia.Application.Tools.OpenFile(exportParameters.fileName);
					}
				}
				else
				{
					errorMessage = pDFExporter.GetLastErrorMessage();
					status = ExportStatus.Error;
				}
				pDFExporter.EndExpot();
			}

			Application.DrawingSettings.DivideLevel = divideLevel;
			Application.ProgressBar.End();

			// Still being in Processing here means the save succeeded, so the run is reported as
			// Completed.
			if (status == ExportStatus.Processing)
			{
				status = ExportStatus.Completed;
			}
		}
		/// <summary>
		/// The exporter's scale before paper fitting: the around view's viewport scale; a paper layout's page is
		/// its paper in millimetres (ExportPDF), where the viewports themselves scale the model.
		/// </summary>
		protected virtual double PageScale(ValleLia.Drawing.Viewport viewport)
		{
			return viewport.Scale;
		}
		/// <summary>
		///  コマンド初期化時に呼び出される
		/// </summary>
		/// <param name="cmd">コマンドパス</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">選択図形</param>
		/// <returns>失敗の場合は、falseを返す</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			Layout layout;

			// Arguments are positional: index 1 is the output file name and index 2 the layout
			// number, so fewer than three entries fail initialisation.
			if (args.Length < (3))
				return (false);

			string fileName = args[1];
			this.fileName = fileName;
			if (string.IsNullOrEmpty(fileName))
			{
				GC.KeepAlive(this); 
				return (false);
			}
			
			int layoutNo;
			if (!int.TryParse(args[2], out layoutNo))
			{
				GC.KeepAlive(this); 
				return(false);
			}
			
			// The number goes through Layout.ToViewportBarID before the lookup; the command only
			// starts when that layout exists, has a viewport list and its current viewport is
			// found, which OnStart relies on without checking again.
			layout = Layouts[Layout.ToViewportBarID(layoutNo)];
			this.aroundViewLayout = layout;
			
			if ((layout != null) && (layout.ViewportList != null))
			{
				layout = this.aroundViewLayout;
				if (this.aroundViewLayout.ViewportList.Find(layout.CurrentViewportID) != null)
				{
					return (true);
				}
			}
			GC.KeepAlive(this); 
			return (false);
		}

		/// <summary>
		/// Set by OnInitialize and read by OnStart, so OnInitialize must succeed before OnStart
		/// runs.
		/// </summary>
		private string fileName;
		private Layout aroundViewLayout;
		/// <summary>
		///  コマンド開始時に呼び出される
		/// </summary>
		public override void OnStart()
		{
			ExportParameters parameters = new ExportParameters();
			parameters.layout = aroundViewLayout;
			parameters.fileName = fileName;

			string defaultPaperSizeFormat;
			const string bubFormat = "{0} x {1} mm";
			double height, width;

			// The current viewport's range sets the export bounds at the origin and the paper-size
			// label shown in the dialog.
			var viewport = aroundViewLayout.ViewportList.Find(aroundViewLayout.CurrentViewportID);
			var size = viewport.Range.Size;
			parameters.exportBounds = new RectangleF(0, 0, viewport.Range.Width, size.Height);

			defaultPaperSizeFormat = bubFormat;
			ExportPDFFromAroundViewDialog dialog = new ExportPDFFromAroundViewDialog();
			height = viewport.Range.Height;
			width = viewport.Range.Width;
			
			// The label rounds to whole millimetres; a range of 420.4 by 296.7 reads 420 x 297 mm.
			dialog.SetCurrentPaperSizeName (string.Format (defaultPaperSizeFormat, Calc.Round (width, 0), Calc.Round (height, 0)));

			// Saved dialog settings are loaded before the dialog is shown and written back only
			// when the user confirms.
			dialog.LoadBackup(Settings);
			dialog.AcquireParameters();
			dialog.SetFilename(fileName);

			ExportStatus status = ExportStatus.Processing;
			string errorMessage = null;
			// If the dialog is cancelled the status stays Processing, so neither the error nor the
			// cancel message appears.
			if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
			{
				dialog.UpdateParameters();
				dialog.SaveBackup(Settings);
				if (dialog.PrintColor == ExportPDFFromAroundViewDialog.PrintColorTypes.Black)
				{
					parameters.drawColorType = ExportPDFFromAroundView.DrawColorType.Black;
				}
				else if (dialog.PrintColor == ExportPDFFromAroundViewDialog.PrintColorTypes.GrayScale)
				{
					parameters.drawColorType = ExportPDFFromAroundView.DrawColorType.GrayScale;
				}
				else
				{
					parameters.drawColorType = ExportPDFFromAroundView.DrawColorType.Color;
				}

				parameters.paint = dialog.Paint;
				parameters.isDrawFlowDirection = dialog.IsDrawFlowDirection;
				parameters.scalePen = dialog.ScalePen;
				parameters.notUseNonSearchLayerColor = dialog.NotUseNonSearchLayerColor;
				// External layer colours are also dropped whenever check mode is on, regardless of
				// the dialog option.
				parameters.notUseExternalColor = (dialog.IsPrintOriginalColorExternalLayer) || (CheckModeSetting.CheckMode);
				parameters.divideLevel = dialog.Divide;
				parameters.shapeLevel = dialog.Digits;
				parameters.imageLevel = dialog.ImagePrecision;
				parameters.outputMicroShape = dialog.Microfigure;
				// The base-line export mode is always off for the around view.
				parameters.isExportFitArchiBaseLine = false;
				parameters.isExportFloating = dialog.IsPrintFloating;
				parameters.paperSize = dialog.PaperSize;
				parameters.embedFont = dialog.EmbedFont;
				parameters.password = dialog.Password;
				parameters.permission = dialog.Permission;
				parameters.openFile = dialog.OpenFile;
				Export(parameters, ref status, ref errorMessage);
			}

			// Only Error and Cancel are reported to the user; CommandEnd runs in every case.
			if (status == ExportStatus.Error)
			{
				Application.MessageBox.ShowError($"保存中にエラーが発生しました。\n{errorMessage}", "PDF形式で保存");
			}
			else if (status == ExportStatus.Cancel)
			{
				Application.Message.Information("PDF形式で保存が、中止されました");
			}
			CommandEnd();
		}
	}
}
