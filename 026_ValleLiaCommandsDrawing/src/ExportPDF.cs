using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Tools;
using static ValleLia.Application;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	///  図面のレイアウトを指定したファイル名へPDF形式で出力します
	/// </summary>
	/// <remarks>
	/// Its callers pass "Cmd.Drawing.ExportPDF|&lt;file&gt;" (save as, the multiple export: the current layout),
	/// "Cmd.Drawing.ExportPDF|&lt;file&gt;||&lt;option&gt;" (RunToPDF) and
	/// "Cmd.Drawing.ExportPDF|&lt;file&gt;|&lt;layout IDs, comma separated&gt;|&lt;option fields&gt;" (the PDF auto export,
	/// Document.AutoExportPDF.cs: colour "mono"/"gray"/"color", paint, non-search layer colour, external colour, divide level,
	/// shape level, image level, micro shapes, embed font, password, permission, flow direction, scale pen,
	/// paper width, paper height, ...). Without option fields the choices last made in the PDF dialog are used.
	/// Each layout gives one page, in order, through the around-view export's core (the layout's current viewport is the page).
	/// </remarks>
	public class ExportPDF : ExportPDFFromAroundView
	{
		private string exportFileName;
		private List<Layout> exportLayouts;
		private string[] options;

		/// <summary>
		///  コマンド初期化時に呼び出される
		/// </summary>
		/// <returns>失敗の場合は、falseを返す</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (args == null || args.Length < 2 || string.IsNullOrEmpty(args[1]))
			{
				BatchError = -1;
				return false;
			}
			exportFileName = args[1];

			// No layout ID (or an empty one) means the current layout. Several IDs name one file of one page each.
			exportLayouts = new List<Layout>();
			if (args.Length >= 3 && !string.IsNullOrEmpty(args[2]))
			{
				foreach (string text in args[2].Split(','))
				{
					uint id;
					if (uint.TryParse(text, out id) && Layouts[id] != null)
					{
						exportLayouts.Add(Layouts[id]);
					}
				}
			}
			else if (CurrentLayout != null)
			{
				exportLayouts.Add(CurrentLayout);
			}

			options = args.Length >= 4 ? args : null;

			// As the around-view export, each layout needs a current viewport: its range is the page.
			if (exportLayouts.Count == 0 || exportLayouts.Exists(layout => layout.ViewportList == null
				|| layout.ViewportList.Find(layout.CurrentViewportID) == null))
			{
				if (!IsBatchRun)
				{
					Application.MessageBox.ShowError("PDF形式で出力するレイアウト（ビューポート）がありません。", "PDF形式で保存");
				}
				BatchError = -2;
				return false;
			}
			return true;
		}

		/// <summary>
		///  コマンド開始時に呼び出される
		/// </summary>
		public override void OnStart()
		{
			ExportParameters parameters = new ExportParameters();
			parameters.layouts = exportLayouts;
			parameters.fileName = exportFileName;

			if (options != null)
			{
				ReadOptions(parameters, options);
			}
			else
			{
				ReadDialogSettings(parameters);
			}

			ExportStatus status = ExportStatus.Processing;
			string errorMessage = null;
			Export(parameters, ref status, ref errorMessage);

			if (status == ExportStatus.Completed)
			{
				// The PDF auto export reads the written names back when it runs.
				if (TemporaryParameters.GetBoolean("ExportPDF.AutoExport.Running", false))
				{
					int count = TemporaryParameters.GetInt32("ExportPDF.AutoExport.NewFilename.Count", 0);
					TemporaryParameters.set_String("ExportPDF.AutoExport.NewFilename." + count, exportFileName);
					TemporaryParameters.set_Int32("ExportPDF.AutoExport.NewFilename.Count", count + 1);
				}
			}
			else
			{
				BatchError = status == ExportStatus.Cancel ? -3 : -4;
				if (!IsBatchRun)
				{
					if (status == ExportStatus.Error)
						Application.MessageBox.ShowError($"保存中にエラーが発生しました。\n{errorMessage}", "PDF形式で保存");
					else
						Application.Message.Information("PDF形式で保存が、中止されました");
				}
			}
			CommandEnd();
		}

		/// <summary>
		/// The layout's paper coordinates are millimetres of the page: the viewports scale the model themselves.
		/// </summary>
		protected override double PageScale(ValleLia.Drawing.Viewport viewport)
		{
			return 1.0;
		}

		/// <summary>
		/// The choices last made in the PDF dialog (its saved drawing settings and parameters), without showing it.
		/// </summary>
		private void ReadDialogSettings(ExportParameters parameters)
		{
			using (ExportPDFDialog dialog = new ExportPDFDialog())
			{
				dialog.LoadBackup(Settings);
				parameters.drawColorType = dialog.PrintColor == ExportPDFFromAroundViewDialog.PrintColorTypes.Black ? DrawColorType.Black
					: dialog.PrintColor == ExportPDFFromAroundViewDialog.PrintColorTypes.GrayScale ? DrawColorType.GrayScale : DrawColorType.Color;
				parameters.paint = dialog.Paint;
				parameters.isDrawFlowDirection = dialog.IsDrawFlowDirection;
				parameters.scalePen = dialog.ScalePen;
				parameters.notUseNonSearchLayerColor = dialog.NotUseNonSearchLayerColor;
				parameters.notUseExternalColor = dialog.IsPrintOriginalColorExternalLayer || CheckModeSetting.CheckMode;
				parameters.divideLevel = dialog.Divide;
				parameters.shapeLevel = dialog.Digits;
				parameters.imageLevel = dialog.ImagePrecision;
				parameters.outputMicroShape = dialog.Microfigure;
				parameters.isExportFloating = dialog.IsPrintFloating;
				parameters.paperSize = dialog.PaperSize;
				parameters.embedFont = dialog.EmbedFont;
				parameters.permission = dialog.Permission;
			}
		}

		/// <summary>
		/// The option fields from args[3] on, in the order Document.AutoExportPDF.cs joins them.
		/// </summary>
		private static void ReadOptions(ExportParameters parameters, string[] args)
		{
			Func<int, string> field = i => (3 + i < args.Length) ? args[3 + i] : null;
			Func<int, bool, bool> flag = (i, d) => { bool b; return bool.TryParse(field(i), out b) ? b : d; };
			Func<int, int, int> number = (i, d) => { int n; return int.TryParse(field(i), out n) ? n : d; };
			Func<int, float> size = i => { float f; return float.TryParse(field(i), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : 0f; };

			string color = (field(0) ?? "").Split(',')[0];
			parameters.drawColorType = color == "mono" ? DrawColorType.Black : color == "gray" ? DrawColorType.GrayScale : DrawColorType.Color;
			parameters.paint = flag(1, parameters.paint);
			parameters.notUseNonSearchLayerColor = flag(2, parameters.notUseNonSearchLayerColor);
			parameters.notUseExternalColor = flag(3, parameters.notUseExternalColor);
			parameters.divideLevel = number(4, parameters.divideLevel);
			parameters.shapeLevel = number(5, parameters.shapeLevel);
			parameters.imageLevel = number(6, parameters.imageLevel);
			parameters.outputMicroShape = flag(7, parameters.outputMicroShape);
			parameters.embedFont = flag(8, parameters.embedFont);
			parameters.password = string.IsNullOrEmpty(field(9)) ? null : field(9);
			parameters.permission = flag(10, parameters.permission);
			parameters.isDrawFlowDirection = flag(11, parameters.isDrawFlowDirection);
			parameters.scalePen = flag(12, parameters.scalePen);
			float width = size(13), height = size(14);
			parameters.paperSize = (width > 0 && height > 0) ? new SizeF(width, height) : SizeF.Empty;
			parameters.isExportFloating = flag(19, parameters.isExportFloating);
		}
	}
}
